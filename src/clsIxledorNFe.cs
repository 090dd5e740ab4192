/*
 * Drives electronic invoice operations (sending, contingency sending, cancellation, number
 * voiding, status and note queries, and QR-code URL building) by generating XML files, validating
 * and signing them, and handing them to clsServicos. Most operations first call SetConfig, which
 * checks the configured folders, creates a dated output folder and publishes folders, proxy,
 * certificate and tokens into static clsObjetos members that the helper classes read. A send goes
 * from EnviarLote to MontaLote, which writes the batch file and records its path in strDirXmlLote,
 * and then to clsServicos. When a protocol number comes back, the AdicionaProtocolo helpers
 * rewrite the local file by splicing the returned protocol element after the request content. The
 * Painel methods post the same batch, or the raw request data, to a caller-supplied URL instead.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using ZalreRo.ClassesNFe;
using ZalreRo.Basicos;
using ZalreRo.WebService;
using ZalreRo.Objetos;
using System.Xml;
using System.Security.Cryptography.X509Certificates;

namespace ZalreRo
{
    public class clsIxledorNFe
    {
        #region Propriedades

        /// <summary>
        /// MontaLote writes indSinc 1 only when this equals 1 and the batch holds exactly one file;
        /// any other value gives 0.
        /// </summary>
        public int IndSincrono { get; set; }
        /// <summary>
        /// Must name an existing folder or SetConfig throws; SetConfig copies it into
        /// clsObjetos.FolderNFe for the helper classes.
        /// </summary>
        public string FolderNFe { get; set; }
        /// <summary>
        /// Must exist or SetConfig throws; SetConfig creates a yyyyMMdd subfolder under it, with
        /// NFe and Lote folders inside, for the current day.
        /// </summary>
        public string FolderDestinoXml { get; set; }
        /// <summary>
        /// Serial, file bytes and password travel together to clsCertificado.GetCertificado, from
        /// both SetConfig and DadosCertificado.
        /// </summary>
        public string SerialCertificado { get; set; }
        public byte[] ArquivoCertificado { get; set; }
        /// <summary>
        /// DadosCertificado refuses to run when this is null or empty, while SetConfig passes it on
        /// as it is.
        /// </summary>
        public string certpass { get; set; }
        public Proxy Proxy { get; set; }
        /// <summary>
        /// SetConfig publishes IDToken and CSCToken to clsObjetos; MontaUrlQrCode puts IDToken in
        /// the URL as cIdToken and uses CSCToken only as hash input, never in the URL.
        /// </summary>
        public string IDToken { get; set; }
        public string CSCToken { get; set; }
        /// <summary>
        /// When true, EnviarLote builds its result from the local file without contacting the
        /// service, and EnviarDadosPainel sends nothing.
        /// </summary>
        public bool Contigencia { get; set; }

        /// <summary>
        /// Path of the last batch file written by MontaLote; the send methods read it right after
        /// calling MontaLote, so it is only meaningful after that call.
        /// </summary>
        private string strDirXmlLote;

        #endregion

        #region Métodos Públicos

        /// <summary>
        /// Wraps a single note in a one-item list and returns only the infProt part of EnviarLote's
        /// result; exceptions pass through unchanged.
        /// </summary>
        public infProt Enviar(NFe NFe)
        {
            try
            {
                infProt inf = new infProt();
                List<NFe> lstNFe = new List<NFe>();
                lstNFe.Add(NFe);
                inf = EnviarLote(lstNFe).infProt;
                return inf;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Sends an already built XML string: saves it as &lt;key&gt;-nfce.xml in the day's NFe
        /// folder, optionally validates and signs it there, and hands the file path to EnviarLote
        /// with lngCdNF as the batch number.
        /// </summary>
        public infProt EnviarContingencia(string strChave, string strXML, long lngCdNF, bool booAssinar)
        {
            try
            {
                infProt inf = new infProt();
                // SetConfig must run first, because it sets clsObjetos.FolderXml to today's dated
                // folder, which the destination path below is built from.
                SetConfig();
                string caminho = strChave + "-nfce.xml";
                string CaminhoDestinoNota = clsObjetos.FolderXml;
                CaminhoDestinoNota = System.IO.Path.Combine(CaminhoDestinoNota, "NFe");

                if (!string.IsNullOrEmpty(CaminhoDestinoNota))
                {
                    // Strips a single trailing backslash before the folder check and the file path
                    // are built.
                    if (CaminhoDestinoNota.Substring(CaminhoDestinoNota.Length - 1, 1) == @"\")
                        CaminhoDestinoNota = CaminhoDestinoNota.Substring(0, CaminhoDestinoNota.Length - 1);

                    if (System.IO.Directory.Exists(CaminhoDestinoNota))
                    {
                        string PathCompletoArquivo = CaminhoDestinoNota;
                        caminho = System.IO.Path.Combine(PathCompletoArquivo, caminho);
                        PathCompletoArquivo = caminho;
                        // Any existing file for the same key is deleted before the new content is
                        // saved.
                        if (File.Exists(PathCompletoArquivo))
                            File.Delete(PathCompletoArquivo);


                        XmlDocument XmlNota = new XmlDocument();
                        // Whitespace is kept so the saved text matches the input, which matters
                        // when the XML already carries a signature.
                        XmlNota.PreserveWhitespace = true;
                        // Malformed strXML makes LoadXml throw, and the catch below rethrows it.
                        XmlNota.LoadXml(strXML);
                        XmlNota.Save(PathCompletoArquivo);

                        #region Valida o XML

                        // When booAssinar is false the file is sent exactly as saved; when true it
                        // is validated and signed against schema version 3.10.
                        if (booAssinar)
                        {
                            clsValidarXML clsValidarXml = new clsValidarXML();
                            clsValidarXml.TipoSchema = enumSchema.NFENFe;
                            clsValidarXml.ValidarAssinarXML(PathCompletoArquivo, "3.10");
                        }

                        #endregion
                    }
                    else
                    {
                        throw new Exception("Diretorio de destino não encontrado.");
                    }
                }
                else
                {
                    throw new Exception("Diretorio de destino não encontrado.");
                }

                //Envia o lote.
                inf = EnviarLote(null, caminho, lngCdNF).infProt;
                // The result comes from EnviarLote, called with the full saved path; the null list
                // passed there is never read, because a non-blank path selects its file branch.
                return inf;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// With a blank strArqXML, each NFe is generated, validated and signed to its own file, and
        /// the batch number is the first note's nNF, so lstNFe must hold at least one note.
        /// Otherwise the given file is used with version 3.10 and lngNF as the batch number.
        /// </summary>
        public retEnviNFe EnviarLote(List<NFe> lstNFe, string strArqXML = "", long lngNF = 0)
        {
            try
            {
                retEnviNFe retorno = new retEnviNFe();
                clsGerarXmlEnv criarDadosXML = new clsGerarXmlEnv();
                clsValidarXML webservice = new clsValidarXML();
                List<string> lstXml = new List<string>();

                webservice.TipoSchema = enumSchema.NFENFe;

                string strVersao;
                long lngNumeroLote;

                SetConfig();
                if (strArqXML.Trim() == "")
                {
                    // The version text comes from the first note and is used for every note; 3.1
                    // formats as "3.10", and a comma from a comma-decimal culture is turned into a
                    // dot.
                    strVersao = lstNFe[0].infNFe.Versao.ToString("0.00").Replace(",", ".");
                    foreach (NFe objNFe in lstNFe)
                    {
                        // criarDadosXML is reused across the loop, so FileName must be read right
                        // after each GerarXmlNFe call, before the next note replaces it.
                        criarDadosXML.GerarXmlNFe(objNFe, 0);
                        webservice.ValidarAssinarXML(criarDadosXML.FileName, strVersao);
                        lstXml.Add(criarDadosXML.FileName);
                    }

                    // The first note's nNF becomes the batch id; Convert.ToInt64 throws if it is
                    // not numeric.
                    lngNumeroLote = Convert.ToInt64(lstNFe[0].ide.nNF);
                }
                else
                {
                    lngNumeroLote = lngNF;
                    strVersao = "3.10";
                    lstXml.Add(strArqXML);
                }

                // MontaLote writes the batch file and sets strDirXmlLote, which the next lines
                // hand to clsServicos.
                MontaLote(lstXml, strVersao, lngNumeroLote);

                clsServicos servico = new clsServicos();
                servico.NomeArquivoXML = strDirXmlLote;

                if (!Contigencia)
                {
                    string strXmlRet = string.Empty;
                    // Before sending, the note's key is queried; when the service already reports
                    // cStat "100", the stored protocol is reused and no batch is sent.
                    retorno = VerificaStatusNFe(lstXml[0], ref strXmlRet);

                    // strXmlRetorno is preset with the consultation XML so that AdicionaProtocolo
                    // below has a protocol to splice even when no send happens.
                    servico.strXmlRetorno = strXmlRet;
                    if (retorno.cStat.Trim() != "100")
                    {
                        retorno = servico.NFeEnviarLote();
                    }

                    // For cStat other than "104" and "103", the batch-level environment, status,
                    // message and receipt time are copied into infProt for callers that read only
                    // infProt; for those two codes infProt is left as returned.
                    if (retorno.cStat != "104" && retorno.cStat != "103")
                    {
                        retorno.infProt.tpAmb = retorno.tpAmb;
                        retorno.infProt.cStat = retorno.cStat;
                        retorno.infProt.xMotivo = retorno.xMotivo;
                        retorno.infProt.dhRecbto = retorno.dhRecbto;
                    }
                }
                else
                {
                    // Contingency path: nothing is sent, and the result is built from the file
                    // alone, with cStat "104" on both levels, the key reduced to digits and xJust
                    // as the message.
                    clsLerXML lerXml = new clsLerXML();
                    lerXml.Nfe(lstXml[0]);

                    retorno = new retEnviNFe();
                    retorno.cStat = "104";
                    retorno.cUF = Convert.ToInt32(lerXml.DadosNfe.cUF);
                    retorno.xMotivo = lerXml.DadosNfe.xJust;

                    retorno.infProt.cStat = "104";
                    retorno.infProt.chNFe = clsFuncoes.LimpaNumeros(lerXml.DadosNfe.chavenfe);
                    retorno.infProt.xMotivo = lerXml.DadosNfe.xJust;
                    retorno.infProt.digVal = lerXml.DadosNfe.digVal;
                }

                // A protocol number triggers AdicionaProtocolo, which writes a -nfce-Ass.xml copy
                // holding the note and protocol and points lstXml[0] at it, so the load below
                // reads that copy. If that helper fails before renaming, lstXml[0] keeps the
                // original file.
                if (retorno.infProt.nProt != "")
                {
                    AdicionaProtocolo(lstXml, strVersao, servico.strXmlRetorno);
                }

                // xmlNFe gets the XML text of whichever file lstXml[0] names at this point.
                if (retorno.infProt != null && retorno.infProt.chNFe != "")
                {
                    XmlDocument xmlRetProt = new XmlDocument();
                    xmlRetProt.Load(lstXml[0]);
                    retorno.infProt.xmlNFe = xmlRetProt.OuterXml;
                }

                // UrlDanfe is read from this method's validator, which ran ValidarAssinarXML only
                // in the generated-notes branch.
                retorno.infProt.UrlDanfe = webservice.UrlQRCode;

                if (clsFuncoes.getSO() == enumPlataformaSO.Windows)
                {
                    // Sets process-wide TLS versions for later ServicePointManager connections;
                    // this runs only on Windows and after the requests above.
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                }

                return retorno;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Queries the service for the note in strArquivoXML as model NFC-e, version 3.10. It
        /// returns protNFe and sets strXmlRet only when cStat is "100". Any other status, or any
        /// exception while reading or querying, yields a fresh retEnviNFe and leaves strXmlRet
        /// unchanged.
        /// </summary>
        private retEnviNFe VerificaStatusNFe(string strArquivoXML, ref string strXmlRet)
        {
            retEnviNFe retorno = new retEnviNFe();

            try
            {
                clsLerXML LerRetorno = new clsLerXML();
                LerRetorno.Nfe(strArquivoXML);

                consNFe cons = new consNFe();
                cons.chNFe = clsFuncoes.LimpaNumeros(LerRetorno.DadosNfe.chavenfe);
                cons.cUF = Convert.ToInt32(LerRetorno.DadosNfe.cUF);
                cons.mod = enumMod.modNFCe;
                // tpAmb and tpEmis are parsed from the file's text; a non-numeric value throws and
                // lands in the catch.
                cons.tpAmb = (enumTipoAmbiente)Convert.ToInt32(LerRetorno.DadosNfe.tpAmb);
                cons.tpEmis = Convert.ToInt32(LerRetorno.DadosNfe.tpEmis);
                cons.versao = "3.10";
                cons.xServ = "CONSULTAR";

                retConsNFe consNFe = ConsultaNFe(cons);

                if (consNFe.cStat.Trim() == "100")
                {
                    retorno = consNFe.protNFe;
                    strXmlRet = consNFe.xmlRet;
                }

                return retorno;

            }
            catch(Exception)
            {
                return retorno;
            }
        }

        /// <summary>
        /// Cancels a note through an event with sequence 1 and batch id "1", which is validated,
        /// built and signed before sending. On any exception it does not rethrow: it regenerates
        /// the unsent request XML and returns it with an empty cStat and an error message.
        /// </summary>
        public retEvento Cancelamento(Evento Evento)
        {
            try
            {
                retEvento retEvento = new retEvento();
                DadosenvEvento enviEvento = new DadosenvEvento();
                clsGerarXmlEnv criarXML = new clsGerarXmlEnv();
                clsValidarXML validar = new clsValidarXML();

                // Abril set as configurações do Certificado
                SetConfig();
                

                Evento.nSeqEvento = 1;
                // Id is "ID" + the numeric code from the cancel type's GetHashCode + the key + a
                // two-digit sequence, so sequence 1 ends in "01"; nSeqEvento must be set before
                // this line.
                Evento.Id = "ID" + (enumTpEventos.tpEvCancelamentoNFe).GetHashCode().ToString() + Evento.chNFe + Evento.nSeqEvento.ToString("00");
                Evento.tpEvento = enumTpEventos.tpEvCancelamentoNFe;
                Evento.descEvento = "Cancelamento";

                enviEvento.idLote = "1";
                enviEvento.versao = Evento.versao;
                enviEvento.eventos.Add(Evento);

                string strVersao = enviEvento.versao;



                // Validar, Assinar e Criar o XML.
                validar.TipoSchema = enumSchema.NFEenvEvento110111;
                // ValidaEvento checks the event object before any XML is written; GerarXMLEvento
                // then writes the file that ValidarAssinarXML signs by name.
                validar.ValidaEvento(enviEvento);
                criarXML.GerarXMLEvento(enviEvento);
                validar.ValidarAssinarXML(criarXML.FileName, strVersao);

                //Aqui tentamos fazer a requisição ao webservice.
                clsServicos servico = new clsServicos();
                servico.NomeArquivoXML = criarXML.FileName;

                retEvento = servico.NFeCancelamento(enviEvento);

                // With a protocol number, AdicionaProtocoloCanc rewrites the request file as a
                // procEventoNFe holding the event and the service's retEvento, and xmlCanc then
                // carries that file's content.
                if (retEvento.infEvento.nProt != "")
                {
                    AdicionaProtocoloCanc(criarXML.FileName, strVersao, servico.strXmlRetorno);                    
                }

                if (retEvento.infEvento != null && retEvento.infEvento.nProt != "" && retEvento.infEvento.chNFe != "")
                {
                    XmlDocument xmlRetProt = new XmlDocument();
                    xmlRetProt.Load(criarXML.FileName);
                    retEvento.infEvento.xmlCanc = xmlRetProt.OuterXml;
                }

                return retEvento;
            }
            catch (Exception)
            {
                // Fallback result: the event XML is regenerated without signing or sending, so
                // xmlCanc holds only the request, and a failure here propagates to the caller.
                retEvento retEvento = new retEvento();
                clsGerarXmlEnv criarXML = new clsGerarXmlEnv();
                DadosenvEvento enviEvento = new DadosenvEvento();
                enviEvento.idLote = "1";
                enviEvento.versao = Evento.versao;
                enviEvento.eventos.Add(Evento);
                retEvento.infEvento.chNFe = Evento.chNFe;
                retEvento.infEvento.cStat = "";
                retEvento.infEvento.xMotivo = "Erro ao realizar cancelamento.";
                retEvento.infEvento.tpEvento = Evento.tpEvento.GetHashCode().ToString();
                retEvento.infEvento.xEvento = Evento.verEvento;
                retEvento.infEvento.dhRegEvento = Evento.dhEvento;
                retEvento.infEvento.nProt = "";
                criarXML.GerarXMLEvento(enviEvento);
                XmlDocument xmlRetProt = new XmlDocument();
                xmlRetProt.Load(criarXML.FileName);
                retEvento.infEvento.xmlCanc = xmlRetProt.OuterXml;


                return retEvento;
            }            
        }

        /// <summary>
        /// Builds, validates and signs a status request, then returns the service's answer. Any
        /// failure, including missing folders or certificate, is rethrown as a new Exception that
        /// embeds only the original message.
        /// </summary>
        public retConsStatServ ConsultaStatusServico(consStatServ DadosStatServ)
        {
            try
            {
                clsGerarXmlEnv criarDadosXML = new clsGerarXmlEnv();
                clsValidarXML webservice = new clsValidarXML();

                SetConfig();
                string strVersao = DadosStatServ.versao;

                criarDadosXML.GerarXMLStatusServicoNFe(DadosStatServ);

                webservice.TipoSchema = enumSchema.NFEconsStatServ;
                webservice.ValidarAssinarXML(criarDadosXML.FileName, strVersao);

                clsServicos servico = new clsServicos();
                servico.NomeArquivoXML = criarDadosXML.FileName;

                return servico.NFeConsultaStatus(DadosStatServ);
            }
            catch (Exception ex)
            {                
                throw new Exception("Link de Comunicação com a Sefaz não disponivel ou invalido.\nDescricao do retorno da tentativa da conexao:\n" + ex.Message);
            }
        }

        /// <summary>
        /// Requests voiding of a number range. With a protocol number, the request file is
        /// rewritten as procInutNFe, returned in xmlInut, and chNFe is copied from
        /// DadosPedInut.chave. Any exception returns cStat "999" with the regenerated, unsigned
        /// request XML instead of throwing.
        /// </summary>
        public retInutNFe InutilizarNFe(pedInut DadosPedInut)
        {
            try
            {
                retInutNFe retorno = new retInutNFe();
                clsGerarXmlEnv criarDadosXML = new clsGerarXmlEnv();
                clsValidarXML webservice = new clsValidarXML();

                SetConfig();
                string strVersao = DadosPedInut.versao;

                criarDadosXML.GerarXMLInutilizacaoNFe(DadosPedInut);

                webservice.TipoSchema = enumSchema.NFEinutNFe;
                webservice.ValidarAssinarXML(criarDadosXML.FileName, strVersao);

                clsServicos servico = new clsServicos();
                servico.NomeArquivoXML = criarDadosXML.FileName;
                retorno = servico.NFeInutilizacao(DadosPedInut);

                if (retorno.nProt != "")
                {
                    AdicionaProtocoloInut(criarDadosXML.FileName, strVersao, servico.strXmlRetorno);
                    retorno.chNFe = DadosPedInut.chave;
                }
                if (retorno != null && retorno.nProt != "")
                {
                    XmlDocument xmlRetProt = new XmlDocument();
                    xmlRetProt.Load(criarDadosXML.FileName);
                    retorno.xmlInut = xmlRetProt.OuterXml;
                }

                return retorno;

            }
            catch (Exception)
            {
                // Unlike InutilizarPainel's catch, SetConfig is not called here, so the
                // regenerated file goes wherever clsObjetos currently points.
                retInutNFe retorno = new retInutNFe();
                clsGerarXmlEnv criarDadosXML = new clsGerarXmlEnv();

                criarDadosXML.GerarXMLInutilizacaoNFe(DadosPedInut);
                retorno.chNFe = DadosPedInut.chave;
                retorno.cStat = "999";
                retorno.cUF = DadosPedInut.cUF;
                retorno.nProt = "";
                retorno.xMotivo = "Erro ao realizar inutilizacao";

                XmlDocument xmlRetProt = new XmlDocument();
                xmlRetProt.Load(criarDadosXML.FileName);
                retorno.xmlInut = xmlRetProt.OuterXml;

                return retorno;
            }
        }

        /// <summary>
        /// Builds, validates and signs a query for one key and returns the service's retConsNFe;
        /// VerificaStatusNFe uses it before each non-contingency send, and exceptions pass through.
        /// </summary>
        public retConsNFe ConsultaNFe(consNFe DadosConsNFe)
        {
            try
            {
                clsGerarXmlEnv criarDadosXML = new clsGerarXmlEnv();
                clsValidarXML webservice = new clsValidarXML();

                SetConfig();

                criarDadosXML.GerarXMLConsultaNFe(DadosConsNFe);

                webservice.TipoSchema = enumSchema.NFEconsSitNFe;
                webservice.ValidarAssinarXML(criarDadosXML.FileName, DadosConsNFe.versao);

                clsServicos servico = new clsServicos();
                servico.NomeArquivoXML = criarDadosXML.FileName;

                return servico.NFeConsultaNFe(DadosConsNFe);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Throws with the path if either configured folder is missing, and creates
        /// &lt;FolderDestinoXml&gt;\&lt;yyyyMMdd&gt; with NFe and Lote inside. It stores folders,
        /// proxy, tokens and, unless IgnorarCertificado is set, the loaded certificate in static
        /// clsObjetos members shared by every instance, so the helpers see the last call's values.
        /// </summary>
        private void SetConfig(bool IgnorarCertificado = false)
        {
            clsCertificado clsCert = new clsCertificado();

            if (!Directory.Exists(FolderNFe))
            {
                throw new Exception("Pasta NFe não encontrada. \n" + FolderNFe);
            }

            if (!Directory.Exists(FolderDestinoXml))
            {
                throw new Exception("Pasta de destino dos XMLs não encontrada. \n" + FolderDestinoXml);
            }

            // The day folder follows the local clock, so calls on either side of midnight write to
            // different folders.
            string strData = Path.Combine(FolderDestinoXml, String.Format("{0:yyyyMMdd}", System.DateTime.Now));
            if (!Directory.Exists(strData))
                Directory.CreateDirectory(strData);
            if (!Directory.Exists(Path.Combine(strData, "NFe")))
                Directory.CreateDirectory(Path.Combine(strData, "NFe"));
            if (!Directory.Exists(Path.Combine(strData, "Lote")))
                Directory.CreateDirectory(Path.Combine(strData, "Lote"));

            clsObjetos.FolderXml = strData;
            clsObjetos.FolderNFe = FolderNFe;
            clsObjetos.ConfigProxy = Proxy;

            if (!IgnorarCertificado)
            {
                // The certificate is reloaded on every call; IgnorarCertificado=true leaves
                // whatever certificate clsObjetos already holds.
                clsObjetos.x509Cert = clsCert.GetCertificado(SerialCertificado, ArquivoCertificado, certpass);
            }

            clsObjetos.IDToken = IDToken;
            clsObjetos.CSCToken = CSCToken;

        }

        // Monta o lote para ser enviado.
        private void MontaLote(List<string> lstXml, string strVersao, long lngNumeroLote)
        {
            StringBuilder strBuider = new StringBuilder();
            StreamReader sReader = null;
            strBuider.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            strBuider.Append("<enviNFe xmlns=\"" + clsConstants.consNameSpaceNFe + "\" versao=\"" + strVersao + "\">");
            // idLote is zero-padded to 15 digits, so 123 becomes 000000000000123, and the same
            // text names the output file below.
            strBuider.Append("<idLote>" + lngNumeroLote.ToString("000000000000000") + "</idLote>");
            strBuider.Append("<indSinc>" + ((IndSincrono == 1 && lstXml.Count == 1) ? "1" : "0") + "</indSinc>");
            foreach (string strArquivo in lstXml)
            {
                sReader = File.OpenText(strArquivo);
                string strNotaTemp = sReader.ReadToEnd();
                sReader.Close();
                sReader = null;

                // Copies each file from the first "<NFe" to its end, dropping its XML declaration;
                // a file without "<NFe" gives index -1, and Substring throws
                // ArgumentOutOfRangeException.
                int intIndice = strNotaTemp.IndexOf("<NFe");
                int intTamanho = strNotaTemp.Length - intIndice;
                strBuider.Append(strNotaTemp.Substring(intIndice, intTamanho));
            }
            strBuider.Append("</enviNFe>");

            //Gravar o XML.
            strDirXmlLote = System.IO.Path.Combine(clsObjetos.FolderXml, "Lote/" + lngNumeroLote.ToString("000000000000000") + "-env.xml");

            //Deletando o arquivo se ele existir.
            if (File.Exists(strDirXmlLote))
                File.Delete(strDirXmlLote);

            // The batch goes to <day folder>/Lote/<15-digit lote>-env.xml, replacing any earlier
            // file with that number; File.CreateText writes UTF-8, matching the declared encoding.
            StreamWriter stwArquivo = null;
            stwArquivo = File.CreateText(strDirXmlLote);
            stwArquivo.Write(strBuider);
            stwArquivo.Close();
        }

        /// <summary>
        /// Writes an enviNFe wrapper holding the first note, followed by the protNFe element cut
        /// from strXmlRetorno, under the first file's name with "-nfce.xml" replaced by
        /// "-nfce-Ass.xml". If the name lacks that suffix, the original file is overwritten. Every
        /// exception is swallowed.
        /// </summary>
        private void AdicionaProtocolo(List<string> lstXml, string strVersao, string strXmlRetorno)
        {
            try
            {
                StringBuilder strBuider = new StringBuilder();
                StreamReader sReader = null;
                sReader = File.OpenText(lstXml[0]);
                string notaTemp = sReader.ReadToEnd();
                sReader.Close();
                sReader = null;

                int intIndice = notaTemp.IndexOf("<NFe");
                int intTamanho = notaTemp.Length - intIndice;
                notaTemp = notaTemp.Substring(intIndice, intTamanho);

                intIndice = strXmlRetorno.IndexOf("<protNFe");
                // The end index is the position of "</protNFe>" plus its 10 characters; a start at
                // 40 with the tag at 300 gives length 310 - 40 = 270, ending just after the tag.
                intTamanho = (strXmlRetorno.IndexOf("</protNFe>")) + 10;
                strXmlRetorno = strXmlRetorno.Substring(intIndice, intTamanho - intIndice);

                strBuider.Clear();
                strBuider.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
                strBuider.Append("<enviNFe xmlns=\"" + clsConstants.consNameSpaceNFe + "\" versao=\"" + strVersao + "\">");
                strBuider.Append(notaTemp);
                strBuider.Append(strXmlRetorno);
                strBuider.Append("</enviNFe>");

                // lstXml[0] is renamed before writing, so EnviarLote's later load reads the new
                // file.
                lstXml[0] = lstXml[0].Replace("-nfce.xml", "-nfce-Ass.xml");

                StreamWriter stwArquivo = null;
                stwArquivo = File.CreateText(lstXml[0]);
                stwArquivo.Write(strBuider);
                stwArquivo.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rewrites the event request file in place as a procEventoNFe: the event part of the
        /// request, then the retEvento element from the service answer. Exceptions are swallowed,
        /// so a failure before the delete leaves the request file as it was.
        /// </summary>
        private void AdicionaProtocoloCanc(string strXmlEnv, string strVersao, string strXmlRetorno)
        {
            try
            {
                StringBuilder strBuider = new StringBuilder();
                StreamReader sReader = null;
                sReader = File.OpenText(strXmlEnv);
                string notaTemp = sReader.ReadToEnd();
                sReader.Close();
                sReader = null;

                int intIndice = notaTemp.IndexOf("<evento");
                // Takes from "<evento" to 12 characters before the end; in a 1000-character file
                // with "<evento" at 100, the length is 888, so the last 12 characters are left
                // out.
                int intTamanho = (notaTemp.Length) - intIndice - 12;
                notaTemp = notaTemp.Substring(intIndice, intTamanho);

                intIndice = strXmlRetorno.IndexOf("<retEvento");
                // 12 is the length of "</retEvento>", so the cut ends just after that closing tag.
                intTamanho = (strXmlRetorno.IndexOf("</retEvento>")+12);
                strXmlRetorno = strXmlRetorno.Substring(intIndice, intTamanho - intIndice);

                strBuider.Clear();
                strBuider.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
                strBuider.Append("<procEventoNFe xmlns=\"" + clsConstants.consNameSpaceNFe + "\" versao=\"" + strVersao + "\">");
                strBuider.Append(notaTemp);
                strBuider.Append(strXmlRetorno);
                strBuider.Append("</procEventoNFe>");

                if (File.Exists(strXmlEnv))
                    File.Delete(strXmlEnv);

                StreamWriter stwArquivo = null;
                stwArquivo = File.CreateText(strXmlEnv);
                stwArquivo.Write(strBuider);
                stwArquivo.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The same splice for voiding: inutNFe from the request file to its end, then retInutNFe
        /// from the answer, wrapped in procInutNFe and written over the request file, with errors
        /// swallowed.
        /// </summary>
        private void AdicionaProtocoloInut(string strXmlEnv, string strVersao, string strXmlRetorno)
        {
            try
            {
                StringBuilder strBuider = new StringBuilder();
                StreamReader sReader = null;
                sReader = File.OpenText(strXmlEnv);
                string notaTemp = sReader.ReadToEnd();
                sReader.Close();
                sReader = null;

                int intIndice = notaTemp.IndexOf("<inutNFe");
                int intTamanho = notaTemp.Length - intIndice;
                notaTemp = notaTemp.Substring(intIndice, intTamanho);

                intIndice = strXmlRetorno.IndexOf("<retInutNFe");
                // 13 is the length of "</retInutNFe>", so the cut ends just after that closing
                // tag.
                intTamanho = (strXmlRetorno.IndexOf("</retInutNFe>") + 13);
                strXmlRetorno = strXmlRetorno.Substring(intIndice, intTamanho - intIndice);

                strBuider.Clear();
                strBuider.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
                strBuider.Append("<procInutNFe xmlns=\"" + clsConstants.consNameSpaceNFe + "\" versao=\"" + strVersao + "\">");
                strBuider.Append(notaTemp);
                strBuider.Append(strXmlRetorno);
                strBuider.Append("</procInutNFe>");

                if (File.Exists(strXmlEnv))
                    File.Delete(strXmlEnv);

                StreamWriter stwArquivo = null;
                stwArquivo = File.CreateText(strXmlEnv);
                stwArquivo.Write(strBuider);
                stwArquivo.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds the QR-code URL from a fixed service address plus query fields taken from the
        /// note and infProt, appends a hash of those fields and CSCToken as cHashQRCode, and stores
        /// the URL in infProt.UrlDanfe. Any exception is swallowed, and UrlDanfe keeps its previous
        /// value.
        /// </summary>
        public void MontaUrlQrCode(ref infProt infProt, NFe NFe)
        {
            try
            {                                               
                string strUrl;
                string strComplemento;
                string digDigest;
                string dtEmi;
                
                string caminho = "http://www.dfeportal.fazenda.pr.gov.br/dfe-portal/rest/servico/consultaNFCe?";

                if (caminho == "")
                    return;


                // dhEmi and digVal pass through the ToHexadecimal extension and are upper-cased
                // when added.
                dtEmi = NFe.ide.dhEmi.ToHexadecimal();

                digDigest = infProt.digVal.ToHexadecimal();

                strComplemento = "";
                strComplemento += "chNFe=" + infProt.chNFe;
                // Only a comma is removed, so 3.10 gives "310" under a comma-decimal culture but
                // stays "3.10" under a dot culture.
                strComplemento += "&nVersao=" + NFe.infNFe.Versao.ToString("0.00").Replace(",", "");
                strComplemento += "&tpAmb=" + NFe.ide.tpAmb.GetHashCode();
                // cDest is added only when CNPJ plus CPF is non-empty, and the two are
                // concatenated as they are.
                if (NFe.dest.CNPJ + NFe.dest.CPF != "")
                    strComplemento += "&cDest=" + NFe.dest.CNPJ + NFe.dest.CPF;
                strComplemento += "&dhEmi=" + dtEmi.ToUpper();
                strComplemento += "&vNF=" + NFe.Total.ICMSTot.vNF.ToString().Replace(",", ".");
                strComplemento += "&vICMS=" + NFe.Total.ICMSTot.vICMS.ToString().Replace(",", ".");
                strComplemento += "&digVal=" + digDigest.ToUpper();
                strComplemento += "&cIdToken=" + IDToken;
                // The hash input is the query built so far followed directly by CSCToken; any
                // field added after this line would not be covered by the hash.
                strComplemento += "&cHashQRCode=" + clsFuncoes.GenerateHasg(strComplemento + CSCToken).ToUpper();
                
                // Guarantees a "?" between the address and the query.
                if (caminho.Substring(caminho.Length - 1, 1) != "?")
                    caminho += "?";

                strUrl = caminho + strComplemento;

                infProt.UrlDanfe = strUrl;

            }
            catch (Exception)
            {
                              
            }            
        }

        #region Metodos do Painel

        /// <summary>
        /// Single-note wrapper for EnviarDadosPainel that passes the caller's URL through.
        /// </summary>
        public infProt EnviarPainel(NFe NFe, string url = "")
        {
            try
            {
                infProt inf = new infProt();
                List<NFe> lstNFe = new List<NFe>();
                lstNFe.Add(NFe);
                inf = EnviarDadosPainel(lstNFe,"",0,url).infProt;
                return inf;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds the batch as EnviarLote does, but posts it to url through NFeEnviarPainel without
        /// the prior key query; in contingency nothing is sent, and the blank retEnviNFe flows
        /// through the steps below.
        /// </summary>
        public retEnviNFe EnviarDadosPainel(List<NFe> lstNFe, string strArqXML = "", long lngNF = 0, string url = "")
        {
            try
            {
                retEnviNFe retorno = new retEnviNFe();
                clsGerarXmlEnv criarDadosXML = new clsGerarXmlEnv();
                clsValidarXML webservice = new clsValidarXML();
                List<string> lstXml = new List<string>();

                webservice.TipoSchema = enumSchema.NFENFe;

                string strVersao;
                long lngNumeroLote;

                SetConfig();
                if (strArqXML.Trim() == "")
                {
                    strVersao = lstNFe[0].infNFe.Versao.ToString("0.00").Replace(",", ".");
                    foreach (NFe objNFe in lstNFe)
                    {
                        criarDadosXML.GerarXmlNFe(objNFe, 0);
                        webservice.ValidarAssinarXML(criarDadosXML.FileName, strVersao);
                        lstXml.Add(criarDadosXML.FileName);
                    }

                    lngNumeroLote = Convert.ToInt64(lstNFe[0].ide.nNF);
                }
                else
                {
                    lngNumeroLote = lngNF;
                    strVersao = "3.10";
                    lstXml.Add(strArqXML);
                }

                MontaLote(lstXml, strVersao, lngNumeroLote);

                clsServicos servico = new clsServicos();
                servico.NomeArquivoXML = strDirXmlLote;

                if (!Contigencia)
                {
                    retorno = servico.NFeEnviarPainel(url);


                }

                if (retorno.infProt.nProt != "")
                {
                    AdicionaProtocolo(lstXml, strVersao, servico.strXmlRetorno);
                }

                if (retorno.infProt != null && retorno.infProt.chNFe != "")
                {
                    // Unlike EnviarLote, xmlNFe here is the service's raw answer text, not the
                    // content of the local file.
                    retorno.infProt.xmlNFe = servico.strXmlRetorno;
                }

                if (retorno.cStat != "104" && retorno.cStat != "103")
                {
                    retorno.infProt.tpAmb = retorno.tpAmb;
                    retorno.infProt.cStat = retorno.cStat;
                    retorno.infProt.xMotivo = retorno.xMotivo;
                    retorno.infProt.dhRecbto = retorno.dhRecbto;
                }

                retorno.infProt.UrlDanfe = webservice.UrlQRCode;

                if (clsFuncoes.getSO() == enumPlataformaSO.Windows)
                {
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                }

                return retorno;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Sends the voiding data straight to url, with no SetConfig, XML file or signing on
        /// success. On failure it calls SetConfig(true), which sets the folders without loading a
        /// certificate, then returns cStat "999" with a generated request XML.
        /// </summary>
        public retInutNFe InutilizarPainel(string url, pedInut DadosPedInut)
        {
            try
            {                
                retInutNFe retorno = new retInutNFe();
                clsServicos servico = new clsServicos();

                clsGerarXmlEnv criarDadosXML = new clsGerarXmlEnv();
                retorno = servico.NFeInutilizacaoPainel(url, DadosPedInut);
                // The key is computed after the service call and written back into
                // DadosPedInut.chave, so when the call throws, the catch uses the key as it came
                // in.
                retorno.chNFe = criarDadosXML.GerarChaveLInutilizacaoPainel(DadosPedInut);
                DadosPedInut.chave = retorno.chNFe;

                return retorno;
            }
            catch (Exception)
            {
                retInutNFe retorno = new retInutNFe();
                clsGerarXmlEnv criarDadosXML = new clsGerarXmlEnv();

                SetConfig(true);

                criarDadosXML.GerarXMLInutilizacaoNFe(DadosPedInut);
                retorno.chNFe = DadosPedInut.chave;
                retorno.cStat = "999";
                retorno.cUF = DadosPedInut.cUF;
                retorno.nProt = "";
                retorno.xMotivo = "Erro ao realizar inutilizacao";

                XmlDocument xmlRetProt = new XmlDocument();
                xmlRetProt.Load(criarDadosXML.FileName);
                retorno.xmlInut = xmlRetProt.OuterXml;

                return retorno;
            }
        }

        /// <summary>
        /// Passes the event straight to NFeCancelamentoPainel; no sequence, Id, XML file or signing
        /// is prepared here, and exceptions pass through.
        /// </summary>
        public retEvento CancelamentoPainel(string url, Evento Evento)
        {
            try
            {
                retEvento retEvento = new retEvento();
                clsServicos servico = new clsServicos();

                retEvento = servico.NFeCancelamentoPainel(url, Evento);

                return retEvento;
            }
            catch (Exception)
            {
                throw;
            }
        }               

        #endregion
        /// <summary>
        /// Loads the certificate from the configured serial, file bytes and password without
        /// touching clsObjetos; a null or empty password throws before loading.
        /// </summary>
        public X509Certificate2 DadosCertificado()
        {
            try
            {
                if (string.IsNullOrEmpty(certpass))
                {
                    throw new Exception("Senha nao definida para abertura do certificado digital.");
                }

                clsCertificado clsCert = new clsCertificado();

                return clsCert.GetCertificado(SerialCertificado, ArquivoCertificado, certpass);
            }
            catch (Exception)
            {                
                throw;
            }
        }
        #endregion

    }
}
