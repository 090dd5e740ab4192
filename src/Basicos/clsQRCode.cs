/*
 * Builds the NFC-e consultation link from a saved, signed note XML and writes it back into the
 * same file. The constructor loads the document once. GerarLinkConsulta assembles
 * ParametrosLinkConsulta from the note's tags and the clsObjetos tokens, and AddLinkQRCode inserts
 * that text as infNFeSupl/qrCode and saves the file. AddLinkQRCode must run after
 * GerarLinkConsulta; otherwise it writes an empty CDATA section.
 */
using System;
using System.Globalization;
using System.Xml;
using ZalreRo.Objetos;
using ZalreRo.WebService;

namespace ZalreRo.Basicos
{
    /// <summary>
    /// Link de consulta da NFC-e (infNFeSupl/qrCode), com os parâmetros e o hash de
    /// clsIxledorNFe.MontaUrlQrCode, lidos do XML assinado.
    /// </summary>
    internal class clsQRCode
    {
        public string ParametrosLinkConsulta { get; private set; }

        private string strArquivoXML;
        private XmlDocument doc;

        public clsQRCode(string strArquivo)
        {
            strArquivoXML = strArquivo;
            doc = new XmlDocument();
            // Whitespace is preserved so that saving back does not alter the signed content.
            doc.PreserveWhitespace = true;
            doc.Load(strArquivoXML);
            ParametrosLinkConsulta = string.Empty;
        }

        public bool NotaNFCe()
        {
            return LerTag("mod") == "65";
        }

        public void GerarLinkConsulta()
        {
            XmlElement infNFe = (XmlElement)doc.GetElementsByTagName("infNFe")[0];
            string strVersao = double.Parse(infNFe.GetAttribute("versao"), CultureInfo.InvariantCulture).ToString("0.00").Replace(",", "");
            string strDest = string.Empty;
            XmlElement dest = (XmlElement)doc.GetElementsByTagName("dest")[0];
            if (dest != null)
                strDest = clsFuncoes.LerTag(dest, "CNPJ", false) + clsFuncoes.LerTag(dest, "CPF", false);

            string strComplemento = "";
            strComplemento += "chNFe=" + clsFuncoes.LimpaNumeros(infNFe.GetAttribute("Id"));
            strComplemento += "&nVersao=" + strVersao;
            strComplemento += "&tpAmb=" + LerTag("tpAmb");
            // cDest is added only when a dest element exists and has a CNPJ or CPF.
            if (strDest != "")
                strComplemento += "&cDest=" + strDest;
            // dhEmi and DigestValue are passed through ToHexadecimal and uppercased before being
            // added.
            strComplemento += "&dhEmi=" + LerTag("dhEmi").ToHexadecimal().ToUpper();
            strComplemento += "&vNF=" + LerValor("vNF");
            strComplemento += "&vICMS=" + LerValor("vICMS");
            strComplemento += "&digVal=" + LerTag("DigestValue").ToHexadecimal().ToUpper();
            strComplemento += "&cIdToken=" + clsObjetos.IDToken;
            // The hash covers every parameter so far plus the CSC token, and the token itself
            // never appears in the link. cHashQRCode must therefore be appended last.
            strComplemento += "&cHashQRCode=" + clsFuncoes.GenerateHasg(strComplemento + clsObjetos.CSCToken).ToUpper();

            string caminho = new clsServicos().DefLocalWSDL(Convert.ToInt32(LerTag("cUF")), (enumTipoAmbiente)Convert.ToInt32(LerTag("tpAmb")), (enumTipoEmissao)Convert.ToInt32(LerTag("tpEmis")), infNFe.GetAttribute("versao"), enumServicos.NFeConsultaQrCode, true);
            // A "?" is added when missing so that the parameters attach as a query string.
            if (!caminho.EndsWith("?"))
                caminho += "?";

            ParametrosLinkConsulta = caminho + strComplemento;
        }

        public void AddLinkQRCode()
        {
            XmlElement infNFe = (XmlElement)doc.GetElementsByTagName("infNFe")[0];
            XmlElement infNFeSupl = doc.CreateElement("infNFeSupl", clsConstants.consNameSpaceNFe);
            XmlElement qrCode = doc.CreateElement("qrCode", clsConstants.consNameSpaceNFe);
            qrCode.AppendChild(doc.CreateCDataSection(ParametrosLinkConsulta));
            infNFeSupl.AppendChild(qrCode);
            // infNFeSupl is inserted as the next sibling of infNFe, outside the signed element, so
            // the infNFe digest is unchanged.
            infNFe.ParentNode.InsertAfter(infNFeSupl, infNFe);
            doc.Save(strArquivoXML);
        }

        private string LerTag(string strTag)
        {
            return clsFuncoes.LerTag(doc.DocumentElement, strTag, false);
        }

        private string LerValor(string strTag)
        {
            XmlElement ICMSTot = (XmlElement)doc.GetElementsByTagName("ICMSTot")[0];
            // The value is parsed with the invariant culture and printed without fixed decimals,
            // with any comma turned into a dot. So 15 becomes "15" and 7.5 becomes "7.5".
            return double.Parse(clsFuncoes.LerTag(ICMSTot, strTag, false), CultureInfo.InvariantCulture).ToString().Replace(",", ".");
        }
    }
}
