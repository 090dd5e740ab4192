/*
 * Declares a SOAP 1.2 client for the event reception operation and its header type. Create it with
 * an endpoint URL, set nfeCabecMsgValue with cUF and versaoDados, then pass the signed event batch
 * as an XmlNode. The service's reply body is returned as an XmlNode.
 */
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace ZalreRo.ClassesServico.clsEvento
{
    [WebServiceBinding(Name = "RecepcaoEventoSoap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")]
    public class RecepcaoEvento : SoapHttpClientProtocol
    {
        /// <summary>
        /// Carried as a SOAP header on every call and, being InOut, refreshed from the reply's
        /// header when one is present.
        /// </summary>
        public nfeCabecMsg nfeCabecMsgValue;

        public RecepcaoEvento(string url)
        {
            // Soap12 is required by the binding; the URL comes from the caller, so any endpoint
            // can be targeted.
            SoapVersion = SoapProtocolVersion.Soap12;
            Url = url;
        }

        [SoapHeader("nfeCabecMsgValue", Direction = SoapHeaderDirection.InOut)]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento/nfeRecepcaoEvento", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")]
        public XmlNode nfeRecepcaoEvento([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento")] XmlNode nfeDadosMsg)
        {
            // Invoke sends nfeDadosMsg as the body element under the action declared above. It
            // returns the outputs, where index 0 is the reply element; faults are thrown rather
            // than returned.
            object[] results = Invoke("nfeRecepcaoEvento", new object[] { nfeDadosMsg });
            return (XmlNode)results[0];
        }
    }

    /// <summary>
    /// Written in the event namespace with IsNullable false, so a null header is not written as a
    /// nil element.
    /// </summary>
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento", IsNullable = false)]
    public class nfeCabecMsg : SoapHeader
    {
        public string cUF { get; set; }
        public string versaoDados { get; set; }
    }
}
