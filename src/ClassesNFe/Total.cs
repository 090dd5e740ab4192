/*
 * Wraps the invoice totals; ICMSTot is created up front so amounts can be accumulated into it
 * directly.
 */
namespace ZalreRo.ClassesNFe
{
    public class Total
    {
        public ICMSTot ICMSTot;

        public Total()
        {
            ICMSTot = new ICMSTot();
        }
    }

    /// <summary>
    /// Every amount starts at zero, and nothing here checks that vNF agrees with the other fields.
    /// </summary>
    public class ICMSTot
    {
        public double vBC;
        public double vICMS;
        public double vICMSDeson;
        public double vBCST;
        public double vST;
        public double vProd;
        public double vFrete;
        public double vSeg;
        public double vDesc;
        public double vII;
        public double vIPI;
        public double vPIS;
        public double vCOFINS;
        public double vOutro;
        public double vNF;
        public double vTotTrib;
    }
}
