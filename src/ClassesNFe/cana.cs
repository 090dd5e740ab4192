/*
 * Holds the cana group: two text fields, lists for forDia and deduc, and quantity and value totals
 * that start at zero.
 */
using System.Collections.Generic;

namespace ZalreRo.ClassesNFe
{
    public class cana
    {
        public string safra;
        public string @ref;
        public List<fordia> forDia;
        public double qTotMes;
        public double qTotAnt;
        public double qTotGer;
        public List<deduc> deduc;
        public double vFor;
        public double vTotDed;
        public double vLiqFor;

        public cana()
        {
            safra = string.Empty;
            @ref = string.Empty;
            forDia = new List<fordia>();
            deduc = new List<deduc>();
        }
    }
}
