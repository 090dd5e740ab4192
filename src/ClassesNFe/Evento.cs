/*
 * Carries the fields of one event request, such as the cancellation event whose schema
 * clsSchemaXML maps, for the code that writes its XML.
 */
using ZalreRo.ClassesNFe.Cancelamento;
using ZalreRo.Objetos;

namespace ZalreRo.ClassesNFe
{
    public class Evento
    {
        public string versao { get; set; }
        public string Id { get; set; }
        public int cOrgao { get; set; }
        public enumTipoAmbiente tpAmb { get; set; }
        public int tpEmis { get; set; }
        public string mod { get; set; }
        public string CNPJ { get; set; }
        public string chNFe { get; set; }
        public string dhEvento { get; set; }
        public enumTpEventos tpEvento { get; set; }
        public int nSeqEvento { get; set; }
        public string verEvento { get; set; }
        public string descEvento { get; set; }
        public string nProt { get; set; }
        public string xJust { get; set; }

        /// <summary>
        /// Both version fields take VersaoXMLEvento and the text fields start empty. cOrgao,
        /// tpEmis, nSeqEvento and the two enum fields keep their zero defaults unless the caller
        /// sets them.
        /// </summary>
        public Evento()
        {
            versao = versoes.VersaoXMLEvento;
            verEvento = versoes.VersaoXMLEvento;
            Id = string.Empty;
            mod = string.Empty;
            CNPJ = string.Empty;
            chNFe = string.Empty;
            dhEvento = string.Empty;
            descEvento = string.Empty;
            nProt = string.Empty;
            xJust = string.Empty;
        }
    }
}
