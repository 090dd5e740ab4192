/*
 * Property bag that mixes enum values from ZalreRo.Objetos with strings and integers.
 */
using ZalreRo.Objetos;

namespace ZalreRo.ClassesNFe
{
    public class consNFe
    {
        public enumTipoAmbiente tpAmb { get; set; }
        public string xServ { get; set; }
        public string chNFe { get; set; }
        public string versao { get; set; }
        public enumMod mod { get; set; }
        public int tpEmis { get; set; }
        public int cUF { get; set; }

        /// <summary>
        /// The three strings start empty rather than null, while tpAmb, mod, tpEmis and cUF keep
        /// their zero defaults.
        /// </summary>
        public consNFe()
        {
            xServ = string.Empty;
            chNFe = string.Empty;
            versao = string.Empty;
        }
    }
}
