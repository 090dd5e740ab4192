/*
 * A plain data holder of public fields with no behavior. The DateTime and int fields start at
 * their default zero values.
 */
using System;
using ZalreRo.Objetos;

namespace ZalreRo.ClassesNFe
{
    public class protNFe
    {
        public enumTipoAmbiente tpAmb;

        public string verAplic;

        public string chNFe;

        public DateTime dhRecbto;

        public string nProt;

        public string digVal;

        public int cStat;

        public string xMotivo;
    }
}
