/*
 * Process-wide static settings: folders, proxy, certificate, tokens and WSProxy, a text-keyed map
 * of clsWebServiceProxy objects. ConfigProxy starts null, and clsInvocarObjeto applies a proxy
 * only once it is set.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using ZalreRo.WebService;

namespace ZalreRo.Objetos
{
    public static class clsObjetos
    {
        #region Propriedades

        public static string FolderXml { get; set; }
        public static string FolderNFe { get; set; }
        public static Proxy ConfigProxy { get; set; }
        public static X509Certificate2 x509Cert { get; set; }
        public static string IDToken { get; set; }
        public static string CSCToken { get; set; }
        internal static Dictionary<string, clsWebServiceProxy> WSProxy = new Dictionary<string, clsWebServiceProxy>();

        #endregion
    }
}
