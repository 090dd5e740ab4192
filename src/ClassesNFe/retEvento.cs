/*
 * Wraps status fields together with one nested infEvento.
 */
using ZalreRo.ClassesNFe.Cancelamento;
using ZalreRo.Objetos;
using System.Xml.Serialization;

namespace ZalreRo.ClassesNFe
{
    public class retEvento
    {
        public int tpAmb { get; set; }
        public string verAplic { get; set; }
        public int cOrgao { get; set; }
        public string cStat { get; set; }
        public string xMotivo { get; set; }
        public infEvento infEvento{ get; set; }

        /// <summary>
        /// A fresh infEvento is built here, so nested reads such as infEvento.chNFe give empty
        /// strings instead of a null reference; verAplic, cStat and xMotivo also start empty.
        /// </summary>
        public retEvento()
        {          
            verAplic = string.Empty;
            cStat = string.Empty;
            xMotivo = string.Empty;
            infEvento = new infEvento();
        }
    }
}
