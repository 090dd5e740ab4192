/*
 * Holds the reply to a request for a number range: protocol, key and XML text. Every string starts
 * empty, and tpAmb and cUF start at zero.
 */
namespace ZalreRo.ClassesNFe
{
    public class retInutNFe
    {
        public int tpAmb { get; set; }
        public string verAplic { get; set; }
        public string cStat { get; set; }
        public string xMotivo { get; set; }
        public int cUF { get; set; }
        public string dhRecbto { get; set; }
        public string nProt { get; set; }
        public string chNFe { get; set; }
        public string xmlInut { get; set; }

        public retInutNFe()
        {
            verAplic = string.Empty;
            cStat = string.Empty;
            xMotivo = string.Empty;
            dhRecbto = string.Empty;
            nProt = string.Empty;
            chNFe = string.Empty;
            xmlInut = string.Empty;
        }
    }
}
