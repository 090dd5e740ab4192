/*
 * Holds a status reply: a string status and message, a receipt date-time string, and tMed, an int
 * that starts at zero like tpAmb and cUF.
 */
namespace ZalreRo.ClassesNFe
{
    public class retConsStatServ
    {
        public int tpAmb { get; set; }
        public string verAplic { get; set; }
        public string cStat { get; set; }
        public string xMotivo { get; set; }
        public int cUF { get; set; }
        public string dhRecbto { get; set; }
        public int tMed { get; set; }

        public retConsStatServ()
        {
            verAplic = string.Empty;
            cStat = string.Empty;
            xMotivo = string.Empty;
            dhRecbto = string.Empty;
        }
    }
}
