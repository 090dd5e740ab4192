/*
 * Builds the proxy for web-service calls: the system proxy when auto-detection is on, otherwise
 * one for servidor and porta, with credentials attached only when user and password are both
 * non-empty.
 */
using System.Net;

namespace ZalreRo.WebService
{
    class clsProxy
    {
        public static IWebProxy DefinirProxy(string servidor, string usuario, string senha, int porta, bool detectarAutomaticamente = false)
        {
            IWebProxy proxy = detectarAutomaticamente ? WebRequest.GetSystemWebProxy() : new WebProxy(servidor, porta);

            if (proxy != null)
            {
                if (!string.IsNullOrEmpty(usuario) && !string.IsNullOrEmpty(senha))
                    proxy.Credentials = new NetworkCredential(usuario, senha);
            }
            return proxy;
        }
    }
}
