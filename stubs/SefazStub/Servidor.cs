// Stand-in (stub) for the state's SEFAZ SOAP 1.2 services (NfeAutorizacao, NfeConsulta2,
// NfeStatusServico2, NfeInutilizacao2/3, RecepcaoEvento) and for the Painel HTTP server. It is not
// the real service: it computes each answer from what it is sent and from the invoices that it
// authorised before, which it keeps in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;

namespace SefazStub
{
    public class Servidor
    {
        const string NS = "http://www.portalfiscal.inf.br/nfe";

        class Nota
        {
            public string nProt;
            public string protNFe;
            public bool cancelada;
        }

        readonly Dictionary<string, Nota> notas = new Dictionary<string, Nota>();
        HttpListener listener;
        long sequencia;

        public void Iniciar(int porta)
        {
            listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + porta + "/");
            listener.Start();
            Thread thread = new Thread(Ouvir);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Parar()
        {
            listener.Close();
        }

        void Ouvir()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }

                string corpo = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                string resposta;
                lock (notas)
                {
                    if (ctx.Request.QueryString["MODO"] != null)
                    {
                        resposta = Painel(ctx.Request.QueryString, corpo);
                        ctx.Response.ContentType = "text/xml; charset=utf-8";
                    }
                    else
                    {
                        resposta = Soap(ctx.Request.ContentType, corpo);
                        ctx.Response.ContentType = "application/soap+xml; charset=utf-8";
                    }
                }
                byte[] bytes = Encoding.UTF8.GetBytes(resposta);
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        #region SOAP

        string Soap(string contentType, string corpo)
        {
            string acao = Regex.Match(contentType ?? "", "action=\"?([^\";]*)").Groups[1].Value;
            string ns = acao.Substring(0, acao.LastIndexOf('/'));
            string operacao = acao.Substring(acao.LastIndexOf('/') + 1);

            // A primeira tag no namespace da NFe é a mensagem; cabeçalho e invólucro estão no do WSDL.
            XmlElement mensagem = (XmlElement)Carregar(corpo).GetElementsByTagName("*", NS)[0];
            string retorno;
            switch (mensagem.LocalName)
            {
                case "enviNFe": retorno = EnviNFe(mensagem); break;
                case "consSitNFe": retorno = ConsSitNFe(mensagem); break;
                case "consStatServ": retorno = ConsStatServ(mensagem); break;
                case "inutNFe": retorno = InutNFe(mensagem); break;
                // Any message other than the four above is answered as a cancellation, so a
                // correction-letter or EPEC event also gets a 110111 reply here; the real service
                // handles each event type by its own rules.
                default: retorno = EnvEvento(mensagem); break;
            }

            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap12:Envelope xmlns:soap12=\"http://www.w3.org/2003/05/soap-envelope\"><soap12:Body>"
                + "<" + operacao + "Result xmlns=\"" + ns + "\">" + retorno + "</" + operacao + "Result></soap12:Body></soap12:Envelope>";
        }

        string EnviNFe(XmlElement enviNFe)
        {
            StringBuilder protocolos = new StringBuilder();
            foreach (XmlElement nfe in enviNFe.GetElementsByTagName("NFe", NS))
                protocolos.Append(Autorizar(Carregar(nfe.OuterXml), true));

            XmlElement primeira = (XmlElement)enviNFe.GetElementsByTagName("NFe", NS)[0];
            string cabecalho = "<tpAmb>" + Texto(primeira, "tpAmb") + "</tpAmb><verAplic>SefazStub</verAplic>";
            string rodape = "<cUF>" + Texto(primeira, "cUF") + "</cUF><dhRecbto>" + Agora() + "</dhRecbto>";

            if (Texto(enviNFe, "indSinc") == "1")
                return "<retEnviNFe versao=\"3.10\" xmlns=\"" + NS + "\">" + cabecalho + "<cStat>104</cStat><xMotivo>Lote processado</xMotivo>" + rodape + protocolos + "</retEnviNFe>";

            // A lot that is not synchronous gets 103 and a receipt number, but nothing is kept
            // under that receipt, and its notes are already authorised; on the real service the
            // result is fetched later with the receipt.
            return "<retEnviNFe versao=\"3.10\" xmlns=\"" + NS + "\">" + cabecalho + "<cStat>103</cStat><xMotivo>Lote recebido com sucesso</xMotivo>" + rodape
                + "<infRec><nRec>" + Texto(primeira, "cUF") + (++sequencia).ToString("0000000000000") + "</nRec><tMed>1</tMed></infRec></retEnviNFe>";
        }

        /// <summary>
        /// Autoriza uma NFe e devolve o seu protNFe. Assinada: a assinatura é conferida e digVal é o
        /// DigestValue dela; pelo Painel, que não a confere: digVal é o SHA-1 do infNFe canônico.
        /// </summary>
        string Autorizar(XmlDocument nota, bool assinada)
        {
            XmlElement infNFe = Elemento(nota, "infNFe");
            string chave = infNFe.GetAttribute("Id").Substring(3);
            string cStat, xMotivo, nProt = "", digVal;

            if (assinada)
            {
                digVal = Texto(nota.DocumentElement, "DigestValue", SignedXml.XmlDsigNamespaceUrl);
            }
            else
            {
                XmlDsigC14NTransform c14n = new XmlDsigC14NTransform();
                c14n.LoadInput(Carregar(infNFe.OuterXml));
                digVal = Convert.ToBase64String(SHA1.Create().ComputeHash((Stream)c14n.GetOutput(typeof(Stream))));
            }

            // Only the signature is checked, against the key it carries; the schema, certificate
            // and business rules applied by the real service are not, so any properly signed note
            // with a new key is authorised.
            if (assinada && !AssinaturaValida(nota))
            {
                cStat = "297";
                xMotivo = "Rejeicao: Assinatura difere do calculado";
            }
            else if (notas.ContainsKey(chave))
            {
                cStat = "204";
                xMotivo = "Rejeicao: Duplicidade de NF-e [nProt:" + notas[chave].nProt + "]";
            }
            else
            {
                cStat = "100";
                xMotivo = "Autorizado o uso da NF-e";
                nProt = Protocolo(Texto(infNFe, "cUF"));
            }

            string protNFe = "<protNFe versao=\"3.10\"><infProt><tpAmb>" + Texto(infNFe, "tpAmb") + "</tpAmb><verAplic>SefazStub</verAplic><chNFe>" + chave
                + "</chNFe><dhRecbto>" + Agora() + "</dhRecbto>" + (nProt != "" ? "<nProt>" + nProt + "</nProt>" : "")
                + "<digVal>" + digVal + "</digVal><cStat>" + cStat + "</cStat><xMotivo>" + xMotivo + "</xMotivo></infProt></protNFe>";

            if (cStat == "100")
                notas.Add(chave, new Nota { nProt = nProt, protNFe = protNFe });

            return protNFe;
        }

        string ConsSitNFe(XmlElement consSitNFe)
        {
            string chave = Texto(consSitNFe, "chNFe");
            Nota nota;
            notas.TryGetValue(chave, out nota);

            string cStat = nota == null ? "217" : nota.cancelada ? "101" : "100";
            string xMotivo = nota == null ? "Rejeicao: NF-e nao consta na base de dados da SEFAZ" : nota.cancelada ? "Cancelamento de NF-e homologado" : "Autorizado o uso da NF-e";

            return "<retConsSitNFe versao=\"3.10\" xmlns=\"" + NS + "\"><tpAmb>" + Texto(consSitNFe, "tpAmb") + "</tpAmb><verAplic>SefazStub</verAplic><cStat>" + cStat
                + "</cStat><xMotivo>" + xMotivo + "</xMotivo><cUF>" + chave.Substring(0, 2) + "</cUF><dhRecbto>" + Agora() + "</dhRecbto><chNFe>" + chave + "</chNFe>"
                + (nota != null ? nota.protNFe : "") + "</retConsSitNFe>";
        }

        string ConsStatServ(XmlElement consStatServ)
        {
            // Always answers 107, in operation; the real service can also report that it is
            // stopped.
            return "<retConsStatServ versao=\"3.10\" xmlns=\"" + NS + "\"><tpAmb>" + Texto(consStatServ, "tpAmb") + "</tpAmb><verAplic>SefazStub</verAplic><cStat>107</cStat>"
                + "<xMotivo>Servico em Operacao</xMotivo><cUF>" + Texto(consStatServ, "cUF") + "</cUF><dhRecbto>" + Agora() + "</dhRecbto><tMed>1</tMed></retConsStatServ>";
        }

        string InutNFe(XmlElement inutNFe)
        {
            XmlElement inf = Elemento(inutNFe, "infInut");
            return Inutilizar(Texto(inf, "tpAmb"), Texto(inf, "cUF"), Texto(inf, "ano"), Texto(inf, "CNPJ"), Texto(inf, "mod"), Texto(inf, "serie"),
                Texto(inf, "nNFIni"), Texto(inf, "nNFFin"), AssinaturaValida(Carregar(inutNFe.OuterXml)));
        }

        string EnvEvento(XmlElement envEvento)
        {
            StringBuilder eventos = new StringBuilder();
            XmlElement primeiro = (XmlElement)envEvento.GetElementsByTagName("infEvento", NS)[0];
            foreach (XmlElement evento in envEvento.GetElementsByTagName("evento", NS))
            {
                XmlElement inf = Elemento(evento, "infEvento");
                eventos.Append(Cancelar(Texto(inf, "tpAmb"), Texto(inf, "cOrgao"), Texto(inf, "chNFe"), Texto(inf, "nProt"), Texto(inf, "nSeqEvento"),
                    AssinaturaValida(Carregar(evento.OuterXml))));
            }
            return RetEnvEvento(Texto(envEvento, "idLote"), Texto(primeiro, "tpAmb"), Texto(primeiro, "cOrgao"), eventos.ToString());
        }

        #endregion

        #region Painel

        /// <summary>
        /// MODO=0: o corpo é o lote (enviNFe) e a resposta é o nfeProc da primeira NFe;
        /// MODO=1: inutilização; MODO=2: cancelamento, com os parâmetros da URL.
        /// </summary>
        string Painel(NameValueCollection p, string corpo)
        {
            switch (p["MODO"])
            {
                case "0":
                    XmlDocument nfe = Carregar(Elemento(Carregar(corpo), "NFe").OuterXml);
                    string protNFe = Autorizar(nfe, false);
                    return "<?xml version=\"1.0\" encoding=\"utf-8\"?><nfeProc versao=\"3.10\" xmlns=\"" + NS + "\">" + nfe.DocumentElement.OuterXml + protNFe + "</nfeProc>";
                case "1":
                    return "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + Inutilizar(p["AMBIENTE"], p["UF"], p["ANO"], p["CNPJ"], p["MODELO"], p["SERIE"], p["NINICIAL"], p["NFINAL"], true);
                default:
                    return "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + RetEnvEvento("1", p["AMBIENTE"], p["UF"], Cancelar(p["AMBIENTE"], p["UF"], p["CHAVE"], p["PROTOCOLO"], "1", true));
            }
        }

        #endregion

        #region Regras

        string Inutilizar(string tpAmb, string cUF, string ano, string CNPJ, string mod, string serie, string nNFIni, string nNFFin, bool assinaturaValida)
        {
            // The answer depends on the signature alone; unlike the real service, the stub does
            // not reject numbers already used or an invalid range.
            string cStat = assinaturaValida ? "102" : "297";
            string xMotivo = assinaturaValida ? "Inutilizacao de numero homologado" : "Rejeicao: Assinatura difere do calculado";
            return "<retInutNFe versao=\"3.10\" xmlns=\"" + NS + "\"><infInut><tpAmb>" + tpAmb + "</tpAmb><verAplic>SefazStub</verAplic><cStat>" + cStat + "</cStat><xMotivo>"
                + xMotivo + "</xMotivo><cUF>" + cUF + "</cUF><ano>" + ano + "</ano><CNPJ>" + CNPJ + "</CNPJ><mod>" + mod + "</mod><serie>" + serie + "</serie><nNFIni>"
                + nNFIni + "</nNFIni><nNFFin>" + nNFFin + "</nNFFin><dhRecbto>" + Agora() + "</dhRecbto>"
                + (assinaturaValida ? "<nProt>" + Protocolo(cUF) + "</nProt>" : "") + "</infInut></retInutNFe>";
        }

        /// <summary>
        /// Cancelamento (110111): 135 e a nota passa a cancelada quando a chave foi autorizada e o
        /// protocolo confere; 222 quando o protocolo difere; 217 para chave desconhecida.
        /// </summary>
        string Cancelar(string tpAmb, string cOrgao, string chave, string nProt, string nSeqEvento, bool assinaturaValida)
        {
            Nota nota;
            notas.TryGetValue(chave, out nota);
            string cStat, xMotivo, nProtEvento = "";
            if (!assinaturaValida)
            {
                cStat = "297";
                xMotivo = "Rejeicao: Assinatura difere do calculado";
            }
            else if (nota == null)
            {
                cStat = "217";
                xMotivo = "Rejeicao: NF-e nao consta na base de dados da SEFAZ";
            }
            else if (nota.nProt != nProt)
            {
                cStat = "222";
                xMotivo = "Rejeicao: Protocolo de Autorizacao de Uso difere do cadastrado";
            }
            else
            {
                cStat = "135";
                xMotivo = "Evento registrado e vinculado a NF-e";
                nProtEvento = Protocolo(cOrgao);
                // A note that is already cancelled can be cancelled again and gets 135 once more,
                // where the real service rejects a repeat cancellation; no deadline is checked
                // either.
                nota.cancelada = true;
            }

            return "<retEvento versao=\"1.00\"><infEvento><tpAmb>" + tpAmb + "</tpAmb><verAplic>SefazStub</verAplic><cOrgao>" + cOrgao + "</cOrgao><cStat>" + cStat
                + "</cStat><xMotivo>" + xMotivo + "</xMotivo><chNFe>" + chave + "</chNFe><tpEvento>110111</tpEvento><xEvento>Cancelamento registrado</xEvento><nSeqEvento>"
                + nSeqEvento + "</nSeqEvento><dhRegEvento>" + Agora() + "</dhRegEvento>" + (nProtEvento != "" ? "<nProt>" + nProtEvento + "</nProt>" : "") + "</infEvento></retEvento>";
        }

        string RetEnvEvento(string idLote, string tpAmb, string cOrgao, string eventos)
        {
            return "<retEnvEvento versao=\"1.00\" xmlns=\"" + NS + "\"><idLote>" + idLote + "</idLote><tpAmb>" + tpAmb + "</tpAmb><verAplic>SefazStub</verAplic><cOrgao>" + cOrgao
                + "</cOrgao><cStat>128</cStat><xMotivo>Lote de evento processado</xMotivo>" + eventos + "</retEnvEvento>";
        }

        static bool AssinaturaValida(XmlDocument doc)
        {
            XmlNodeList assinaturas = doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (assinaturas.Count == 0)
                return false;
            SignedXml signedXml = new SignedXml(doc);
            signedXml.LoadXml((XmlElement)assinaturas[0]);
            return signedXml.CheckSignature();
        }

        string Protocolo(string cUF)
        {
            return cUF + (++sequencia).ToString("0000000000000");
        }

        #endregion

        static XmlDocument Carregar(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.PreserveWhitespace = true;
            doc.LoadXml(xml);
            return doc;
        }

        static XmlElement Elemento(XmlNode no, string tag)
        {
            XmlNodeList lista = no is XmlDocument ? ((XmlDocument)no).GetElementsByTagName(tag, NS) : ((XmlElement)no).GetElementsByTagName(tag, NS);
            return lista.Count > 0 ? (XmlElement)lista[0] : null;
        }

        static string Texto(XmlElement e, string tag, string ns = NS)
        {
            XmlNodeList lista = e.GetElementsByTagName(tag, ns);
            return lista.Count > 0 ? lista[0].InnerText : "";
        }

        static string Agora()
        {
            return DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");
        }
    }
}
