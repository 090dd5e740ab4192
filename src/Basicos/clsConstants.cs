/*
 * Namespace URI used for the generated XML root elements and for the elements that clsQRCode
 * creates.
 */
namespace ZalreRo.Basicos
{
    internal static class clsConstants
    {
        public const string consNameSpaceNFe = "http://www.portalfiscal.inf.br/nfe";
    }
}
