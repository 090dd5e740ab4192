/*
 * Declares a SOAP 1.2 client for the NfeAutorizacao3 batch authorization operation and its header
 * type. The caller constructs the client with the endpoint URL, sets nfeCabecMsgValue (cUF,
 * versaoDados) and calls nfeAutorizacaoLote with the body as an XmlNode. The reply body comes back
 * as an XmlNode.
 */
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace ZalreRo.ClassesServico.clsAutorizacao3
{
    [WebServiceBinding(Name = "NfeAutorizacao3Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao3")]
    public class clsNfeAutorizacao3 : SoapHttpClientProtocol
    {
        /// <summary>
        /// Bound by the SoapHeader attribute below: sent with each request, and because it is
        /// InOut, overwritten by any header in the reply.
        /// </summary>
        public nfeCabecMsg nfeCabecMsgValue;

        public clsNfeAutorizacao3(string url)
        {
            // SoapVersion matches the Soap12 binding; only the URL varies between instances.
            SoapVersion = SoapProtocolVersion.Soap12;
            Url = url;
        }

        [SoapHeader("nfeCabecMsgValue", Direction = SoapHeaderDirection.InOut)]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao3/nfeAutorizacaoLote", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao3")]
        public XmlNode nfeAutorizacaoLote([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao3")] XmlNode nfeDadosMsg)
        {
            // The bare parameter style makes nfeDadosMsg the whole body; results[0] is the
            // returned element, and a SOAP fault surfaces as an exception from Invoke.
            object[] results = Invoke("nfeAutorizacaoLote", new object[] { nfeDadosMsg });
            return (XmlNode)results[0];
        }
    }

    /// <summary>
    /// The header element uses the NfeAutorizacao3 namespace, not the one in the clsAutorizacao
    /// file, so the two header types cannot be swapped.
    /// </summary>
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao3", IsNullable = false)]
    public class nfeCabecMsg : SoapHeader
    {
        public string cUF { get; set; }
        public string versaoDados { get; set; }
    }
}
