/*
 * Holds a submission reply. infRec and infProt are created in the constructor, so both nested
 * objects exist even if only one is filled from the reply.
 */
namespace ZalreRo.ClassesNFe
{
    public class retEnviNFe
    {
        public int tpAmb { get; set; }
        public string verAplic { get; set; }
        public string cStat { get; set; }
        public string xMotivo { get; set; }
        public int cUF { get; set; }
        public string dhRecbto { get; set; }
        public infRec infRec { get; set; }
        public infProt infProt { get; set; }

        public retEnviNFe()
        {
            verAplic = string.Empty;
            cStat = string.Empty;
            xMotivo = string.Empty;
            dhRecbto = string.Empty;
            infRec = new infRec();
            infProt = new infProt();
        }
    }
}
