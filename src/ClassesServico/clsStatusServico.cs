/*
 * Declares a SOAP 1.2 client for the NfeStatusServico2 operation and its header type. The caller
 * creates the client with an endpoint URL, sets nfeCabecMsgValue with cUF and versaoDados, and
 * passes the status request, which clsSchemaXML leaves unsigned, as an XmlNode. The reply body
 * comes back as an XmlNode.
 */
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace ZalreRo.ClassesServico.clsStatusServico
{
    [WebServiceBinding(Name = "NfeStatusServico2Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2")]
    public class NfeStatusServico2 : SoapHttpClientProtocol
    {
        /// <summary>
        /// Written into the SOAP header of each call; with InOut, the header that comes back from
        /// the server replaces it.
        /// </summary>
        public nfeCabecMsg nfeCabecMsgValue;

        public NfeStatusServico2(string url)
        {
            // SoapVersion is Soap12 to match the binding; the URL is supplied per instance.
            SoapVersion = SoapProtocolVersion.Soap12;
            Url = url;
        }

        [SoapHeader("nfeCabecMsgValue", Direction = SoapHeaderDirection.InOut)]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2/nfeStatusServicoNF2", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2")]
        public XmlNode nfeStatusServicoNF2([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2")] XmlNode nfeDadosMsg)
        {
            // Invoke serializes nfeDadosMsg bare as the body; the single output at index 0 is the
            // reply element, and SOAP faults surface as exceptions.
            object[] results = Invoke("nfeStatusServicoNF2", new object[] { nfeDadosMsg });
            return (XmlNode)results[0];
        }
    }

    /// <summary>
    /// Serialized in the NfeStatusServico2 namespace; IsNullable false means a null header is not
    /// written as a nil element.
    /// </summary>
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeStatusServico2", IsNullable = false)]
    public class nfeCabecMsg : SoapHeader
    {
        public string cUF { get; set; }
        public string versaoDados { get; set; }
    }
}
