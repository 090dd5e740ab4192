/*
 * Sends one request to a service and stores the answer. Invocar goes through a SOAP client whose
 * header field and operation are reached by reflection; ArquivoPainel uses a plain HTTP client
 * with the mode in the query string. Both apply the proxy from clsObjetos.ConfigProxy when one is
 * set. When a file was sent, both hand the answer to clsServicos.XmlRetorno with the sent and
 * answer file-name endings.
 */
using System;
using System.Net;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml;
using ZalreRo.Objetos;

namespace ZalreRo.WebService
{
    internal class clsInvocarObjeto
    {
        public enumSchema TipoSchema { get; set; }

        /// <summary>
        /// Chama a operação strMetodo do cliente SOAP com a mensagem de NomeArquivoXML, grava o retorno
        /// em strXmlRetorno e ao lado do arquivo enviado (finalArqEnvio + ".xml" trocado por
        /// finalArqRetorno + ".xml").
        /// </summary>
        public void Invocar(clsWebServiceProxy wsProxy, object servicoWS, string strMetodo, object cabecMsg, clsServicos servico, string finalArqEnvio, string finalArqRetorno)
        {
            try
            {
                // The cast throws InvalidCastException if servicoWS is not a SOAP client; that
                // exception is not a TargetInvocationException, so it passes through unchanged.
                SoapHttpClientProtocol cliente = (SoapHttpClientProtocol)servicoWS;
                // The header goes into a field found by the exact name nfeCabecMsgValue; a client
                // class without it makes GetField return null, and SetValue then throws
                // NullReferenceException.
                servicoWS.GetType().GetField("nfeCabecMsgValue").SetValue(servicoWS, cabecMsg);

                // With a null certificate the request goes out without a client certificate.
                if (wsProxy.Certificado != null)
                    cliente.ClientCertificates.Add(wsProxy.Certificado);

                if (clsObjetos.ConfigProxy != null)
                    cliente.Proxy = ProxyConfigurado();

                XmlDocument docDados = new XmlDocument();
                // Whitespace is kept so the XML, including any signed part, is sent as it is on
                // disk; reformatting could change what a signature covers.
                docDados.PreserveWhitespace = true;
                docDados.Load(servico.NomeArquivoXML);

                // The operation is looked up by name and called with the root element as its only
                // argument, and the result must be an XmlNode; an unknown name gives null from
                // GetMethod, and the call then throws.
                XmlNode retorno = (XmlNode)servicoWS.GetType().GetMethod(strMetodo).Invoke(servicoWS, new object[] { docDados.DocumentElement });

                servico.strXmlRetorno = retorno.OuterXml;
                servico.XmlRetorno(finalArqEnvio + ".xml", finalArqRetorno + ".xml");
            }
            catch (System.Reflection.TargetInvocationException ex)
            {
                // Reflection wraps any exception raised inside the SOAP call, so the inner one is
                // rethrown to give callers the real error, such as a SoapException.
                throw ex.InnerException;
            }
        }

        /// <summary>
        /// Painel: modo 0 envia o lote de NomeArquivoXML (servico é o clsServicos) e o retorno vai para
        /// servico.strXmlRetorno; modos 1 (inutilização) e 2 (cancelamento) enviam os parâmetros, e o
        /// retorno vai para strXmlRetorno.
        /// </summary>
        public void ArquivoPainel(string url, int intModo, string strParametros, object cabecMsg, object servico, string finalArqEnvio, string finalArqRetorno, ref string strXmlRetorno, string strArquivo)
        {
            try
            {
                using (WebClient cliente = new WebClient())
                {
                    cliente.Encoding = Encoding.UTF8;
                    if (clsObjetos.ConfigProxy != null)
                        cliente.Proxy = ProxyConfigurado();

                    // strParametros is appended as given, so it must start with "&" and already be
                    // URL-encoded; for example mode 1 with "&UF=41" gives url?MODO=1&UF=41.
                    string strEndereco = url + "?MODO=" + intModo + strParametros;
                    if (intModo == 0)
                    {
                        clsServicos oServico = (clsServicos)servico;
                        // Mode 0 posts the whole file text as the body; other modes send no body
                        // and use a GET.
                        oServico.strXmlRetorno = cliente.UploadString(strEndereco, System.IO.File.ReadAllText(oServico.NomeArquivoXML));
                        oServico.XmlRetorno(finalArqEnvio + ".xml", finalArqRetorno + ".xml");
                        // Mode 0 callers get the answer both in the clsServicos object and in the
                        // ref parameter.
                        strXmlRetorno = oServico.strXmlRetorno;
                    }
                    else
                    {
                        strXmlRetorno = cliente.DownloadString(strEndereco);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds a new proxy from clsObjetos.ConfigProxy on each call and reads its members
        /// directly, so callers check ConfigProxy for null first.
        /// </summary>
        private IWebProxy ProxyConfigurado()
        {
            return clsProxy.DefinirProxy(clsObjetos.ConfigProxy.Servidor, clsObjetos.ConfigProxy.Usuario, clsObjetos.ConfigProxy.Senha, clsObjetos.ConfigProxy.Porta, clsObjetos.ConfigProxy.DetectarAutomaticamente);
        }
    }
}
