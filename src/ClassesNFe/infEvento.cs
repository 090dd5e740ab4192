/*
 * Property bag in which tpAmb and cOrgao are ints and every other value is a string, including
 * xmlCanc, which keeps a whole XML fragment as text.
 */
using ZalreRo.Objetos;

namespace ZalreRo.ClassesNFe
{
    public class infEvento
    {
        public int tpAmb { get; set; }
        public string verAplic { get; set; }
        public int cOrgao { get; set; }
        public string chNFe { get; set; }
        public string cStat { get; set; }
        public string xMotivo { get; set; }
        public string tpEvento { get; set; }
        public string xEvento { get; set; }
        public string dhRegEvento { get; set; }
        public string nProt { get; set; }
        public string xmlCanc { get; set; } //o tipo é monstruoso. acho melhor guardar como string mesmo, e ler sob-demanda

        /// <summary>
        /// Every string property is set to empty, so code that reads or concatenates them gets an
        /// empty string rather than null until a value is assigned.
        /// </summary>
        public infEvento()
        {
            verAplic = string.Empty;
            chNFe = string.Empty;
            cStat = string.Empty;
            xMotivo = string.Empty;
            tpEvento = string.Empty;
            xEvento = string.Empty;
            dhRegEvento = string.Empty;
            nProt = string.Empty;
            xmlCanc = string.Empty;
        }
    }
}
