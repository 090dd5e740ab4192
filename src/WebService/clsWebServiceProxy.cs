/*
 * Reads the service definitions used to reach the web services. The static CarregaWebServicesList
 * rebuilds webServicesList from the WebService.xml index under FolderNFe, with one webServices
 * entry per Estado element. Each service entry in it points to a WSDL file in the same folder. The
 * constructor reads a single WSDL file and keeps the certificate, the operation names and the SOAP
 * 1.2 address for later calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using ZalreRo.Objetos;

namespace ZalreRo.WebService
{
    internal class clsWebServiceProxy
    {
        #region Propriedades

        /// <summary>
        /// Shared by all instances and rebuilt by CarregaWebServicesList; it stays empty when the
        /// index file is missing.
        /// </summary>
        public static List<webServices> webServicesList = new List<webServices>();

        public X509Certificate2 Certificado { get; private set; }

        /// <summary>
        /// Endereço do serviço (soap12:address do WSDL).
        /// </summary>
        public string UrlServico { get; private set; }

        /// <summary>
        /// Operações do WSDL, na ordem em que aparecem.
        /// </summary>
        public List<string> NomeMetodoWS { get; private set; }

        #endregion

        public clsWebServiceProxy(int intUF, string strArquivoWSDL, X509Certificate2 certificado, bool blnHomologacao, enumServicos servico)
        {
            Certificado = certificado;
            UrlServico = string.Empty;
            // When the WSDL has no address or no operations, these stay empty instead of null.
            NomeMetodoWS = new List<string>();

            XmlDocument wsdl = new XmlDocument();
            wsdl.Load(strArquivoWSDL);

            // A WSDL lists each operation under both portType and binding; keeping only the
            // portType ones adds each name once, in document order.
            foreach (XmlElement operacao in wsdl.GetElementsByTagName("operation", "http://schemas.xmlsoap.org/wsdl/"))
            {
                if (operacao.ParentNode.LocalName == "portType")
                    NomeMetodoWS.Add(operacao.GetAttribute("name"));
            }

            // Only SOAP 1.2 addresses count: a WSDL with only a SOAP 1.1 address leaves UrlServico
            // empty, and when there are several ports the first one is used.
            XmlNodeList endereco = wsdl.GetElementsByTagName("address", "http://schemas.xmlsoap.org/wsdl/soap12/");
            if (endereco.Count > 0)
                UrlServico = ((XmlElement)endereco[0]).GetAttribute("location");
        }

        /// <summary>
        /// Lê FolderNFe/WSDL/WebService.xml; cada serviço aponta para um arquivo da mesma pasta,
        /// salvo NFeConsultaQrCode, que é a própria URL.
        /// </summary>
        public static void CarregaWebServicesList()
        {
            try
            {
                // Clearing first makes a repeated load replace the list instead of adding
                // duplicates; the list is cleared even when the file then turns out to be missing.
                webServicesList.Clear();

                string strPastaWSDL = Path.Combine(clsObjetos.FolderNFe, "WSDL");
                string strArquivo = Path.Combine(strPastaWSDL, "WebService.xml");
                // A missing index is not an error; the method returns and leaves the list empty.
                if (!File.Exists(strArquivo))
                    return;

                XmlDocument doc = new XmlDocument();
                doc.Load(strArquivo);

                foreach (XmlElement estado in doc.GetElementsByTagName("Estado"))
                {
                    webServices ws = new webServices();
                    // An ID that is not a whole number makes Convert.ToInt32 throw, and the
                    // exception leaves through the catch unchanged.
                    ws.ID = Convert.ToInt32(estado.GetAttribute("ID"));
                    ws.Nome = estado.GetAttribute("Nome");

                    // Every child other than LocalHomologacao, whatever its name, fills the
                    // production set. The children must all be elements, since a comment node
                    // would fail the XmlElement cast.
                    foreach (XmlElement local in estado.ChildNodes)
                    {
                        URLws urls = local.Name == "LocalHomologacao" ? ws.LocalHomologacao : ws.LocalProducao;
                        foreach (XmlElement servico in local.ChildNodes)
                        {
                            // A file name is joined to the WSDL folder, so "a.wsdl" becomes
                            // FolderNFe/WSDL/a.wsdl; the NFeConsultaQrCode value is kept exactly
                            // as written.
                            string strValor = servico.Name == "NFeConsultaQrCode" ? servico.InnerText : Path.Combine(strPastaWSDL, servico.InnerText);
                            // Each element name must match a URLws property exactly; an unknown
                            // name makes GetProperty return null, and SetValue then throws
                            // NullReferenceException.
                            typeof(URLws).GetProperty(servico.Name).SetValue(urls, strValor, null);
                        }
                    }

                    webServicesList.Add(ws);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
