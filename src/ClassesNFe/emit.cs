/*
 * Defines the issuer record and the Endereco type that the recipient record also uses. Every text
 * field starts empty rather than null until it is set.
 */
namespace ZalreRo.ClassesNFe
{
    public class emit
    {
        public string CNPJ;
        public string CPF;
        public string xNome;
        public string xFant;
        public Endereco enderEmit;
        public string IE;
        public string IEST;
        public string IM;
        public string CNAE;
        /// <summary>
        /// CRT is an int and defaults to zero.
        /// </summary>
        public int CRT;

        public emit()
        {
            CNPJ = string.Empty;
            CPF = string.Empty;
            xNome = string.Empty;
            xFant = string.Empty;
            // The address object is created here, so enderEmit exists even when no address data is
            // filled in.
            enderEmit = new Endereco();
            IE = string.Empty;
            IEST = string.Empty;
            IM = string.Empty;
            CNAE = string.Empty;
        }
    }

    /// <summary>
    /// Endereço do emitente (enderEmit) e do destinatário (enderDest).
    /// </summary>
    public class Endereco
    {
        public string xLgr;
        public string nro;
        public string xCpl;
        public string xBairro;
        /// <summary>
        /// cMun and cPais are numeric codes that default to zero, while xMun and xPais hold names
        /// as text.
        /// </summary>
        public int cMun;
        public string xMun;
        public string UF;
        public string CEP;
        public int cPais;
        public string xPais;
        public string fone;

        /// <summary>
        /// Only the strings are initialized; cMun and cPais keep zero.
        /// </summary>
        public Endereco()
        {
            xLgr = string.Empty;
            nro = string.Empty;
            xCpl = string.Empty;
            xBairro = string.Empty;
            xMun = string.Empty;
            UF = string.Empty;
            CEP = string.Empty;
            xPais = string.Empty;
            fone = string.Empty;
        }
    }
}
