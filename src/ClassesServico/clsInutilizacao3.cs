/*
 * Declares a SOAP 1.2 client for the NfeInutilizacao3 operation, which takes a number-range
 * request, and its header type. Build it with the endpoint URL, fill nfeCabecMsgValue with cUF and
 * versaoDados, then call nfeInutilizacaoNF with the body as an XmlNode. The reply body is returned
 * the same way.
 */
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace ZalreRo.ClassesServico.clsInutilizacao3
{
    [WebServiceBinding(Name = "NfeInutilizacao3Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao3")]
    public class NfeInutilizacao3 : SoapHttpClientProtocol
    {
        /// <summary>
        /// Serialized into each request's SOAP header; InOut makes the client overwrite it with the
        /// header the server sends back.
        /// </summary>
        public nfeCabecMsg nfeCabecMsgValue;

        public NfeInutilizacao3(string url)
        {
            // Set to Soap12 to match the binding; the endpoint is taken from the argument.
            SoapVersion = SoapProtocolVersion.Soap12;
            Url = url;
        }

        [SoapHeader("nfeCabecMsgValue", Direction = SoapHeaderDirection.InOut)]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao3/nfeInutilizacaoNF", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao3")]
        public XmlNode nfeInutilizacaoNF([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao3")] XmlNode nfeDadosMsg)
        {
            // The operation name here is nfeInutilizacaoNF, unlike nfeInutilizacaoNF2 in
            // NfeInutilizacao2; results[0] is the reply element, and faults are thrown.
            object[] results = Invoke("nfeInutilizacaoNF", new object[] { nfeDadosMsg });
            return (XmlNode)results[0];
        }
    }

    /// <summary>
    /// Lives in the NfeInutilizacao3 namespace, so it is a separate type from the header of
    /// NfeInutilizacao2.
    /// </summary>
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao3", IsNullable = false)]
    public class nfeCabecMsg : SoapHeader
    {
        public string cUF { get; set; }
        public string versaoDados { get; set; }
    }
}
