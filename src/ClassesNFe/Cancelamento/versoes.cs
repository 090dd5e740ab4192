/*
 * Holds the layout version that Evento copies into both versao and verEvento.
 */
namespace ZalreRo.ClassesNFe.Cancelamento
{
    public static class versoes
    {
        public const string VersaoXMLEvento = "1.00";
    }
}
