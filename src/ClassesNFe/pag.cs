/*
 * Record of enums, an amount, two strings and an int.
 */
using ZalreRo.Objetos;


namespace ZalreRo.ClassesNFe
{
    public class pag
    {
        public enumFormaPagamento tPag;
        public double vPag;
        public string CNPJ;
		public enumBandeiraCartao tBand;
		public string cAut;
        public int tpIntegra;

        public pag()
        {
            // The chained assignment sets CNPJ to empty first and then copies that value into
            // cAut, so both start as empty strings.
            cAut = CNPJ = string.Empty;
        }
	}
}
