/*
 * Container holding a version string, an idLote and a list of Evento objects.
 */
using ZalreRo.ClassesNFe.Cancelamento;
using ZalreRo.Objetos;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZalreRo.ClassesNFe
{
    public class DadosenvEvento
    {
        public string versao { get; set; }
        public string idLote { get; set; }
        public List<Evento> eventos { get; set; }

        /// <summary>
        /// versao takes its default from versoes.VersaoXMLEvento and eventos starts empty, while
        /// idLote stays null until a caller sets it.
        /// </summary>
        public DadosenvEvento()
        {
            versao = versoes.VersaoXMLEvento;
            eventos = new List<Evento>();
        }
    }
}
