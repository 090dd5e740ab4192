/*
 * Reads the first note's key, version, a few identification fields and the signature DigestValue
 * from a saved NFe or batch file, all as strings. Each call to Nfe replaces DadosNfe with a fresh
 * instance. A file without infNFe makes GetAttribute throw on the null element.
 */
using System;
using System.Xml;

namespace ZalreRo.Basicos
{
    internal class clsLerXML
    {
        public DadosNfe DadosNfe { get; private set; }

        /// <summary>
        /// Lê os dados da primeira NFe de um arquivo de nota ou de lote.
        /// </summary>
        public void Nfe(string strArquivoXML)
        {
            try
            {
                // A fresh instance stops values from an earlier file leaking into this result.
                DadosNfe = new DadosNfe();

                XmlDocument doc = new XmlDocument();
                doc.Load(strArquivoXML);

                XmlElement infNFe = (XmlElement)doc.GetElementsByTagName("infNFe")[0];
                // For files written by GerarXmlNFe, chavenfe keeps the full Id, including its
                // "NFe" prefix.
                DadosNfe.chavenfe = infNFe.GetAttribute("Id");
                DadosNfe.versao = infNFe.GetAttribute("versao");
                DadosNfe.cUF = clsFuncoes.LerTag(infNFe, "cUF", false);
                DadosNfe.tpAmb = clsFuncoes.LerTag(infNFe, "tpAmb", false);
                DadosNfe.tpEmis = clsFuncoes.LerTag(infNFe, "tpEmis", false);
                DadosNfe.mod = clsFuncoes.LerTag(infNFe, "mod", false);
                DadosNfe.xJust = clsFuncoes.LerTag(infNFe, "xJust", false);
                // DigestValue is searched in the whole document because the Signature element lies
                // outside infNFe.
                DadosNfe.digVal = clsFuncoes.LerTag(doc.DocumentElement, "DigestValue", false);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }

    internal class DadosNfe
    {
        public string chavenfe { get; set; }
        public string cUF { get; set; }
        public string tpAmb { get; set; }
        public string tpEmis { get; set; }
        public string versao { get; set; }
        public string mod { get; set; }
        public string digVal { get; set; }
        public string xJust { get; set; }

        /// <summary>
        /// Every property starts as an empty string, so a value that was never read is "" rather
        /// than null.
        /// </summary>
        public DadosNfe()
        {
            chavenfe = string.Empty;
            cUF = string.Empty;
            tpAmb = string.Empty;
            tpEmis = string.Empty;
            versao = string.Empty;
            mod = string.Empty;
            digVal = string.Empty;
            xJust = string.Empty;
        }
    }
}
