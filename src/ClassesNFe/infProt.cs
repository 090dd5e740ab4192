/*
 * Holds the protocol data of a reply, plus xmlNFe and UrlDanfe. Every string starts empty, so a
 * reply without a protocol still yields readable fields.
 */
namespace ZalreRo.ClassesNFe
{
    public class infProt
    {
        public int tpAmb { get; set; }
        public string verAplic { get; set; }
        public string chNFe { get; set; }
        public string dhRecbto { get; set; }
        public string nProt { get; set; }
        public string digVal { get; set; }
        /// <summary>
        /// cStat is a string, so checks against status codes compare text, not numbers.
        /// </summary>
        public string cStat { get; set; }
        public string xMotivo { get; set; }
        public string xmlNFe { get; set; }
        public string UrlDanfe { get; set; }

        public infProt()
        {
            verAplic = string.Empty;
            chNFe = string.Empty;
            dhRecbto = string.Empty;
            nProt = string.Empty;
            digVal = string.Empty;
            cStat = string.Empty;
            xMotivo = string.Empty;
            xmlNFe = string.Empty;
            UrlDanfe = string.Empty;
        }
    }
}
