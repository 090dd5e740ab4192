/*
 * Holds the fields of a status request; versao and mod start empty, and tpAmb, cUF and tpEmis
 * start at zero.
 */
namespace ZalreRo.ClassesNFe
{
    public class consStatServ
    {
        public int tpAmb { get; set; }
        public int cUF { get; set; }
        public int tpEmis { get; set; }
        public string versao { get; set; }
        public string mod { get; set; }

        public consStatServ()
        {
            versao = string.Empty;
            mod = string.Empty;
        }
    }
}
