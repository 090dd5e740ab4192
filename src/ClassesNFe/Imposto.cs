/*
 * Groups the tax data of one item. There is a total field plus one object per tax, and each of
 * those objects is created up front, so callers can fill fields without null checks. Tax codes are
 * kept as strings and amounts as doubles, and every amount starts at zero.
 */
namespace ZalreRo.ClassesNFe
{
    public class Imposto
    {
        public double vTotTrib;
        public ICMS ICMS;
        public IPI IPI;
        public PIS PIS;
        public COFINS COFINS;

        /// <summary>
        /// All four tax objects are built eagerly, so a tax the caller never fills still exists,
        /// with an empty CST and zero amounts.
        /// </summary>
        public Imposto()
        {
            ICMS = new ICMS();
            IPI = new IPI();
            PIS = new PIS();
            COFINS = new COFINS();
        }
    }

    /// <summary>
    /// O grupo escrito (ICMS00 ... ICMS90, ICMSSN101 ... ICMSSN900) sai do CST ou, no Simples Nacional, do CSOSN.
    /// </summary>
    public class ICMS
    {
        /// <summary>
        /// Every numeric field starts at zero, so a field that was never set cannot be told apart
        /// from a real zero value.
        /// </summary>
        public int orig;
        public string CST;
        public string CSOSN;
        public int modBC;
        public double vBC;
        public double pRedBC;
        public double pICMS;
        public double vICMS;
        public int modBCST;
        public double pMVAST;
        public double pRedBCST;
        public double vBCST;
        public double pICMSST;
        public double vICMSST;
        public double vBCSTRet;
        public double vICMSSTRet;
        public double vICMSDeson;
        public int motDesICMS;
        public double pCredSN;
        public double vCredICMSSN;

        /// <summary>
        /// Both code fields start empty, so a group is picked only after the caller sets CST or
        /// CSOSN.
        /// </summary>
        public ICMS()
        {
            CST = string.Empty;
            CSOSN = string.Empty;
        }
    }

    public class IPI
    {
        public string cEnq;
        public string CST;
        public double vBC;
        public double pIPI;
        public double vIPI;

        /// <summary>
        /// cEnq and CST start empty, and vBC, pIPI and vIPI start at zero.
        /// </summary>
        public IPI()
        {
            cEnq = string.Empty;
            CST = string.Empty;
        }
    }

    public class PIS
    {
        public string CST;
        public double vBC;
        public double pPIS;
        public double vPIS;
        public double qBCProd;
        public double vAliqProd;

        /// <summary>
        /// Only CST is initialized; qBCProd and vAliqProd sit next to the percentage fields and
        /// also start at zero.
        /// </summary>
        public PIS()
        {
            CST = string.Empty;
        }
    }

    public class COFINS
    {
        public string CST;
        public double vBC;
        public double pCOFINS;
        public double vCOFINS;
        public double qBCProd;
        public double vAliqProd;

        public COFINS()
        {
            CST = string.Empty;
        }
    }
}
