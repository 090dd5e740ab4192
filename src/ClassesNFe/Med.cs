/*
 * Plain record of public fields; both DateTime fields start at DateTime.MinValue.
 */
using System;


namespace ZalreRo.ClassesNFe
{
    public class Med
    {
        public string nLote;
        public double qLote;
        public DateTime dFab;
        public DateTime dVal;
        public double vPMC;
    }
}
