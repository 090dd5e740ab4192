/*
 * Declares a SOAP 1.2 client for the NfeInutilizacao2 operation, which takes a number-range
 * request, and its header type. Construct it with the endpoint URL, set nfeCabecMsgValue with cUF
 * and versaoDados, then call nfeInutilizacaoNF2 with the body as an XmlNode. The reply body is
 * returned as an XmlNode.
 */
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace ZalreRo.ClassesServico.clsNfeInutilizacao
{
    [WebServiceBinding(Name = "NfeInutilizacao2Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2")]
    public class NfeInutilizacao2 : SoapHttpClientProtocol
    {
        /// <summary>
        /// Sent in the SOAP header of each request and, because the direction is InOut, replaced by
        /// the header the server returns.
        /// </summary>
        public nfeCabecMsg nfeCabecMsgValue;

        public NfeInutilizacao2(string url)
        {
            // Soap12 matches the NfeInutilizacao2Soap12 binding; the URL comes from the caller.
            SoapVersion = SoapProtocolVersion.Soap12;
            Url = url;
        }

        [SoapHeader("nfeCabecMsgValue", Direction = SoapHeaderDirection.InOut)]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2/nfeInutilizacaoNF2", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2")]
        public XmlNode nfeInutilizacaoNF2([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2")] XmlNode nfeDadosMsg)
        {
            // Sends nfeDadosMsg as the whole body under the action above; results[0] holds the
            // reply element, and a fault is thrown from Invoke instead of being returned.
            object[] results = Invoke("nfeInutilizacaoNF2", new object[] { nfeDadosMsg });
            return (XmlNode)results[0];
        }
    }

    /// <summary>
    /// Uses the NfeInutilizacao2 namespace, so it is not the same type as the header in
    /// clsInutilizacao3.
    /// </summary>
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2", IsNullable = false)]
    public class nfeCabecMsg : SoapHeader
    {
        public string cUF { get; set; }
        public string versaoDados { get; set; }
    }
}
