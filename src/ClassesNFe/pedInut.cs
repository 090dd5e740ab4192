/*
 * Holds a request that covers the number range nNFIni to nNFFin for one year, CNPJ, model and
 * series, with xJust and chave as text.
 */
using ZalreRo.Objetos;

namespace ZalreRo.ClassesNFe
{
    public class pedInut
    {
        public string versao { get; set; }
        public enumTipoAmbiente tpAmb { get; set; }
        public int tpEmis { get; set; }
        public int cUF { get; set; }
        public int ano { get; set; }
        public string CNPJ { get; set; }
        public enumMod mod { get; set; }
        public int serie { get; set; }
        public int nNFIni { get; set; }
        public int nNFFin { get; set; }
        public string xJust { get; set; }
        public string chave { get; set; }

        /// <summary>
        /// Strings start empty, and ano, serie and both bounds start at zero; nothing here checks
        /// that nNFIni is not above nNFFin.
        /// </summary>
        public pedInut()
        {
            versao = string.Empty;
            CNPJ = string.Empty;
            xJust = string.Empty;
            chave = string.Empty;
        }
    }
}
