/*
 * Declares a SOAP 1.2 client for the batch authorization operation, plus the header type it
 * carries. The caller builds the client with an endpoint URL, fills nfeCabecMsgValue with cUF and
 * versaoDados, and then passes the message body as an XmlNode. The reply body comes back as an
 * XmlNode.
 */
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace ZalreRo.ClassesServico.clsAutorizacao
{
    [WebServiceBinding(Name = "NfeAutorizacaoSoap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao")]
    public class clsNfeAutorizacao : SoapHttpClientProtocol
    {
        /// <summary>
        /// The SoapHeader attribute ties this field to the call. It is written into the request,
        /// and because it is InOut it is replaced by any header the server returns.
        /// </summary>
        public nfeCabecMsg nfeCabecMsgValue;

        public clsNfeAutorizacao(string url)
        {
            // Soap12 matches the binding name; the URL is passed in, so one class serves any
            // endpoint.
            SoapVersion = SoapProtocolVersion.Soap12;
            Url = url;
        }

        [SoapHeader("nfeCabecMsgValue", Direction = SoapHeaderDirection.InOut)]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao/nfeAutorizacaoLote", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao")]
        public XmlNode nfeAutorizacaoLote([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao")] XmlNode nfeDadosMsg)
        {
            // Invoke writes nfeDadosMsg as the bare body element and posts it with the action
            // above; index 0 holds the returned element. A SOAP fault is raised as an exception,
            // not returned.
            object[] results = Invoke("nfeAutorizacaoLote", new object[] { nfeDadosMsg });
            return (XmlNode)results[0];
        }
    }

    /// <summary>
    /// Serialized in the service namespace; IsNullable false means a null header is not written as
    /// a nil element.
    /// </summary>
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao", IsNullable = false)]
    public class nfeCabecMsg : SoapHeader
    {
        public string cUF { get; set; }
        public string versaoDados { get; set; }
    }
}
