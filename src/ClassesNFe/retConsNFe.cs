/*
 * Holds a query reply. protNFe reuses retEnviNFe and is created up front, so protNFe.infProt can
 * be read without null checks; xmlRet holds XML text as a string.
 */
namespace ZalreRo.ClassesNFe
{
    public class retConsNFe
    {
        public int tpAmb { get; set; }
        public string verAplic { get; set; }
        public string cStat { get; set; }
        public string xMotivo { get; set; }
        public int cUF { get; set; }
        public retEnviNFe protNFe { get; set; }
        public string xmlRet { get; set; }

        public retConsNFe()
        {
            verAplic = string.Empty;
            cStat = string.Empty;
            xMotivo = string.Empty;
            protNFe = new retEnviNFe();
            xmlRet = string.Empty;
        }
    }
}
