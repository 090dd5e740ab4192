/*
 * Holds the carrier's identification and address, a group of retained-tax amounts with CFOP and
 * cMunFG, and vehicle data.
 */
namespace ZalreRo.ClassesNFe
{
    public class Transporta
    {
        public string CNPJ;
        public string CPF;
        public string xNome;
        public string IE;
        public string xEnder;
        public string xMun;
        public string UF;

        /// <summary>
        /// Strings start empty; CNPJ and CPF are separate fields, and setting one does not clear
        /// the other.
        /// </summary>
        public Transporta()
        {
            CNPJ = string.Empty;
            CPF = string.Empty;
            xNome = string.Empty;
            IE = string.Empty;
            xEnder = string.Empty;
            xMun = string.Empty;
            UF = string.Empty;
        }
    }

    /// <summary>
    /// Numeric fields only, all starting at zero.
    /// </summary>
    public class retTransp
    {
        public double vServ;
        public double vBCRet;
        public double pICMSRet;
        public double vICMSRet;
        public int CFOP;
        public int cMunFG;
    }

    /// <summary>
    /// Unlike Transporta, this class has no constructor, so placa, UF and RNTC start null rather
    /// than empty.
    /// </summary>
    public class veicTransp
    {
        public string placa;
        public string UF;
        public string RNTC;
    }
}
