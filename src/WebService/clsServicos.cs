/*
 * Sends NF-e requests (batch authorization, cancellation event, service status, number voiding and
 * situation query) and turns each XML response into a result object. For each request the code
 * builds a header with cUF and versaoDados and picks a proxy from DefinirWS. DefinirWS caches
 * proxies in clsObjetos.WSProxy under a text key and, on a miss, asks DefLocalWSDL for a WSDL
 * path. The proxy, service object, method name and header then go to oInvocarObj.Invocar together
 * with this instance. Right after that call the code reads strXmlRetorno and hands it to a Recibo*
 * parser, which fills one of the dados* fields that the method returns. The Painel variants skip
 * the proxy and call ArquivoPainel with a URL instead. Every call shares the instance's fields, so
 * two overlapping calls on one instance would overwrite each other's results.
 */
using System;
using System.Web;
using System.Linq;
using System.Security;
using System.Xml;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Web.Services.Protocols;
using ZalreRo.Properties;
using ZalreRo.Objetos;
using ZalreRo.Basicos;
using ZalreRo.ClassesNFe;
using ZalreRo.ClassesServico;

namespace ZalreRo.WebService
{
    /// <summary>
    /// One instance carries the state of a call: the file name, the current service, the raw
    /// response and one parsed result per kind of request.
    /// </summary>
    internal class clsServicos
    {
        /// <summary>
        /// Path of the NF-e XML file. NFeEnviarLote and NFeEnviarPainel read it through clsLerXML,
        /// and XmlRetorno passes it to clsGerarXmlRet as DirXMLDadosMsg.
        /// </summary>
        public string NomeArquivoXML { get; set; }
        /// <summary>
        /// Each proxy-based method sets this before calling DefinirWS. NFeEnviarPainel and
        /// NFeInutilizacaoPainel never assign it, so it keeps the value from the last call.
        /// </summary>
        public enumServicos Servico { get; set; }
        /// <summary>
        /// Raw response XML. It is read right after Invocar or ArquivoPainel returns, so those
        /// calls are expected to fill it through the instance passed to them. XmlRetorno also
        /// writes it out.
        /// </summary>
        public string strXmlRetorno { get; set; }
  
        /// <summary>
        /// Filled by ReciboNFe. NFeConsultaNFe also reuses it to carry the protocol part of an
        /// authorized note into retConsNFe.protNFe.
        /// </summary>
        private retEnviNFe dadosRec;
        /// <summary>
        /// Filled by ReciboEvento and returned by both cancellation methods.
        /// </summary>
        private retEvento dadosRecEnvento;
        /// <summary>
        /// Filled by ReciboStatusServico and returned by NFeConsultaStatus.
        /// </summary>
        private retConsStatServ dadosRecConsStatServ;
        /// <summary>
        /// Filled by ReciboConsultaNFe and returned by NFeConsultaNFe.
        /// </summary>
        private retConsNFe dadosRecConsNFe;
        /// <summary>
        /// Filled by ReciboNFeInutilizacao and returned by both voiding methods.
        /// </summary>
        private retInutNFe dadosRecInutNFe;

        /// <summary>
        /// A single invoker is shared by all calls on this instance. Most methods set its
        /// TipoSchema just before calling it, so the schema always matches the request being sent.
        /// </summary>
        private clsInvocarObjeto oInvocarObj = new clsInvocarObjeto();


        /// <summary>
        /// Envio de NFe.
        /// </summary>
        /// <returns>retorna dados de envio</returns>
        public retEnviNFe NFeEnviarLote()
        {
            // ReciboNFe replaces this object again after the call, so this instance only stands
            // until the response is parsed.
            dadosRec=new retEnviNFe();

            Servico = enumServicos.NFeEnviarLote2;

            // Reads the NF-e file named by NomeArquivoXML. cUF, tpAmb, tpEmis, versao and mod from
            // it decide which proxy and header types are used.
            clsLerXML xmlDados = new clsLerXML();
            xmlDados.Nfe(NomeArquivoXML);

            clsWebServiceProxy wsProxy;
            // cUF, tpAmb and tpEmis go through Convert.ToInt32. Non-numeric text throws
            // FormatException here, before any request is sent.
            wsProxy = DefinirWS(Servico,Convert.ToInt32(xmlDados.DadosNfe.cUF),Convert.ToInt32(xmlDados.DadosNfe.tpAmb), Convert.ToInt32(xmlDados.DadosNfe.tpEmis),xmlDados.DadosNfe.versao,xmlDados.DadosNfe.mod);

            object dynObj;
            object nfeCabecMsg;
            // Paraná (PR) gets the clsAutorizacao3 service and header types, and every other state
            // gets clsAutorizacao. Both are held as object so the rest of the method is shared.
            if (Convert.ToInt32(xmlDados.DadosNfe.cUF) == (int)Objetos.enumUFCodigoIBGE.PR)
            {
                // The service class receives the proxy's UrlServico, which is the WSDL path or
                // address DefLocalWSDL resolved when the proxy was first built.
                dynObj = new ClassesServico.clsAutorizacao3.clsNfeAutorizacao3(wsProxy.UrlServico);
                nfeCabecMsg = new ClassesServico.clsAutorizacao3.nfeCabecMsg();
            }
            else
            {
                dynObj = new ClassesServico.clsAutorizacao.clsNfeAutorizacao(wsProxy.UrlServico);
                nfeCabecMsg = new ClassesServico.clsAutorizacao.nfeCabecMsg();
            }

            // The header is set by reflection because the two header types are only known as
            // object here. A header type missing cUF or versaoDados makes GetProperty return null,
            // and the SetValue call then throws NullReferenceException.
            nfeCabecMsg.GetType().GetProperty("cUF").SetValue(nfeCabecMsg, xmlDados.DadosNfe.cUF, null);            
            nfeCabecMsg.GetType().GetProperty("versaoDados").SetValue(nfeCabecMsg, xmlDados.DadosNfe.versao, null);

            //Invoca o método
            string strMetodo = wsProxy.NomeMetodoWS[0];
            // The schema type is set before Invocar so the invoker works with the enviNFe schema
            // for this request.
            oInvocarObj.TipoSchema = enumSchema.NFEenviNFe;
            // The first method name in the proxy's list is called. The instance is passed so the
            // response can land in strXmlRetorno, and "-env" and "-rec" are the sent and received
            // file suffixes, in the same shape as XmlRetorno's parameters.
            oInvocarObj.Invocar(wsProxy, dynObj, strMetodo, nfeCabecMsg, this, "-env", "-rec");

            // Passing 0 makes ReciboNFe look for a retEnviNFe root first and fall back to
            // retConsSitNFe.
            ReciboNFe(strXmlRetorno, 0);
            return dadosRec;
        }

        /// <summary>
        /// Envia Evento de Cancelamento.
        /// </summary>
        /// <returns>Filho do XmlRetorno</returns>
        public retEvento NFeCancelamento(DadosenvEvento DadosEvento)
        {
            // Replaced again inside ReciboEvento, so this only matters until the response is
            // parsed.
            dadosRecEnvento = new retEvento();
            
            Servico = enumServicos.EventoCancelamento;            
            // Only the first event decides routing, emission type, environment and model, so an
            // empty eventos list throws here.
            int intUF = DadosEvento.eventos[0].cOrgao;
            int intTpEmis = DadosEvento.eventos[0].tpEmis;
            // intUF stays the value that goes into the header cUF. intcUForgao is the value used
            // only to choose the web service.
            int intcUForgao = intUF;
            
            // When cOrgao is 91, the service is chosen from the first two characters of the access
            // key. For example, a key starting "35" routes to state 35 while the header still
            // carries 91.
            if (intUF == 91) intcUForgao = Convert.ToInt32(DadosEvento.eventos[0].chNFe.Substring(0, 2));
            
            clsWebServiceProxy wsProxy;
            // tpAmb is turned into its number through the enum's GetHashCode. The version is
            // passed empty, so the cache key and the WSDL lookup ignore it for events.
            wsProxy = DefinirWS(Servico, intcUForgao, DadosEvento.eventos[0].tpAmb.GetHashCode(), intTpEmis, string.Empty, DadosEvento.eventos[0].mod);

            //Passa a URL para a classe de serviço
            ClassesServico.clsEvento.RecepcaoEvento servicoEnvEvento = new ClassesServico.clsEvento.RecepcaoEvento(wsProxy.UrlServico);
            // This event header type has typed properties, so no reflection is needed here, unlike
            // the authorization and voiding paths.
            ClassesServico.clsEvento.nfeCabecMsg nfeCabecMsg = new ClassesServico.clsEvento.nfeCabecMsg();

            nfeCabecMsg.cUF = intUF.ToString();
            nfeCabecMsg.versaoDados = DadosEvento.versao;

            //Invoca o método
            string strMetodo = wsProxy.NomeMetodoWS[0];
            // This schema type is used for the cancellation event request.
            oInvocarObj.TipoSchema = enumSchema.NFEenvEvento110111;
            // The "-canc-env" and "-canc-rec" suffixes name the sent and received cancellation
            // files.
            oInvocarObj.Invocar(wsProxy, servicoEnvEvento, strMetodo, nfeCabecMsg, this, "-canc-env", "-canc-rec");

            // Parses the cancellation response and keeps the raw XML in infEvento.xmlCanc.
            ReciboEvento(strXmlRetorno);

            return dadosRecEnvento;
        }

        /// <summary>
        /// Faz a consulta do status do serviço 
        /// </summary>
        /// <returns>Filho do XmlRetorno</returns>
        public retConsStatServ NFeConsultaStatus(consStatServ DadosStatServ)
        {
            // Replaced again in ReciboStatusServico after the call.
            dadosRecConsStatServ = new retConsStatServ();

            Servico = enumServicos.NFeConsultaStatusServico;

            //Define qual o serviço que será utilizado e traz os objetos necessários para ser serializado
            clsWebServiceProxy wsProxy;
            // DadosStatServ already carries numeric cUF, tpAmb and tpEmis, so no conversion is
            // needed.
            wsProxy = DefinirWS(Servico, DadosStatServ.cUF, DadosStatServ.tpAmb, DadosStatServ.tpEmis, DadosStatServ.versao, DadosStatServ.mod);

            //Passa a URL para a classe de serviço
            ClassesServico.clsStatusServico.NfeStatusServico2 servicoStatusServico = new ClassesServico.clsStatusServico.NfeStatusServico2(wsProxy.UrlServico);
            
            //Atribui os dados necessário para a chave do xml 
            ClassesServico.clsStatusServico.nfeCabecMsg nfeCabecMsg = new ClassesServico.clsStatusServico.nfeCabecMsg();
            // The header carries the state code as text.
            nfeCabecMsg.cUF = DadosStatServ.cUF.ToString();
            nfeCabecMsg.versaoDados = DadosStatServ.versao;

            //Invoca o método
            string strMetodo = wsProxy.NomeMetodoWS[0];
            // "-ped-sta" and "-sta" are the request and response file suffixes for the status
            // query.
            oInvocarObj.Invocar(wsProxy, servicoStatusServico, strMetodo, nfeCabecMsg, this, "-ped-sta", "-sta");
            // Every field is read only if present, so a sparse response leaves the remaining
            // fields at their defaults.
            ReciboStatusServico(strXmlRetorno);

            return dadosRecConsStatServ;
        }

        /// <summary>
        /// Seleciona o serviço a ser utilizado 
        /// </summary>
        /// <param name="servico">Qual o serviço será utilizado</param>
        /// <param name="cUF">Estado ao qual o emissor pertence</param>
        /// <returns>Instancia do WebService</returns>
        private clsWebServiceProxy DefinirWS(enumServicos servico, int cUF,int tpAmb, int tpEmis, string versao, string mod)
        {
            // Either taken from the cache or built and cached below, so the method never returns
            // null unless the constructor does.
            clsWebServiceProxy wsProxy = null;

            // The key joins the service name with the numbers, and adds " version" and " model"
            // only when they are given. For example NFeEnviarLote2, 35, 2, 1, "3.10", "55" gives
            // "NFeEnviarLote2 35 2 1 3.10 55", and with an empty version it gives "NFeEnviarLote2
            // 35 2 1 55".
            string chaveWSProxy = string.Format("{0} {1} {2} {3}{4}{5}", servico, cUF, tpAmb, tpEmis, !string.IsNullOrEmpty(versao) ? " " + versao : "", !string.IsNullOrEmpty(mod) ? " " + mod : "");

            // On a cache hit nothing is looked up or waited for, so a WSDL file changed after the
            // first call is not picked up for that key.
            if (clsObjetos.WSProxy.ContainsKey(chaveWSProxy))
            {
                wsProxy = clsObjetos.WSProxy[chaveWSProxy];
            }
            else
            {
                // The one-second pause happens only when a proxy is built, once per new key.
                System.Threading.Thread.Sleep(1000);
                // Model "65" selects the NFC-e WSDL lookup. NFeInutilizacao and NFeConsultaNFe
                // pass the numeric value of their mod enum as text to reach this comparison.
                bool modNFCE = mod == "65";
                
                // May throw if no WSDL is found. In that case nothing is added to the cache and
                // the next call tries again, with another pause.
                string urlService = DefLocalWSDL(cUF, (enumTipoAmbiente)tpAmb, (enumTipoEmissao)tpEmis, versao, servico, modNFCE);

                // Homologation is flagged only when tpAmb equals taHomologacao. The certificate is
                // the one shared in clsObjetos.x509Cert.
                wsProxy = new clsWebServiceProxy(cUF, urlService, clsObjetos.x509Cert, (tpAmb == (int)enumTipoAmbiente.taHomologacao), servico);

                // The proxy is stored under the key built above, so later calls with the same
                // service, state, environment, emission, version and model reuse it.
                clsObjetos.WSProxy.Add(chaveWSProxy, wsProxy);
            }
            
            return wsProxy;
        }

        /// <summary>
        /// Verifica a qual o estado que a nota será enviada e retorna o webservice
        /// </summary>
        /// <param name="intCodigoUF"></param>
        /// <param name="eTipoAmbiente"></param>
        /// <param name="eServico"></param>
        /// <returns></returns>
        public string DefLocalWSDL(int intCodigoUF,  enumTipoAmbiente eTipoAmbiente, enumTipoEmissao eTipoEmissao, string strVersao, enumServicos eServico, bool booNFCe)
        {
            // Stays empty if no list entry matches or the service is not mapped below. The checks
            // near the end turn that into an exception, except for the QR-code service.
            string strEndWSDL = string.Empty;

            // Contingency emission types replace the state code with the IDs 902, 903 or 904, so
            // the lookup below finds that entry instead of the state's own.
            switch (eTipoEmissao)
            {
                case enumTipoEmissao.teSVCRS:
                    intCodigoUF = 902;
                    break;
                case enumTipoEmissao.teSVCSP:
                    intCodigoUF = 903;
                    break;
                case enumTipoEmissao.teSVCAN:
                    intCodigoUF = 904;
                    break;
                case enumTipoEmissao.teEPECeDPEC:
                    // Under teEPECeDPEC, the two DPEC services use ID 901. EventoEPEC uses 906 for
                    // SP with NFC-e and 905 otherwise. Any other service keeps the original state
                    // code.
                    switch (eServico)
                    {
                        case enumServicos.DPECConsultar:
                        case enumServicos.DPECEnviar:
                            intCodigoUF = 901;
                            break;
                        case enumServicos.EventoEPEC:
                            if ((intCodigoUF == (int)enumUFCodigoIBGE.SP) && booNFCe)
                            {
                                intCodigoUF = 906;
                            }
                            else
                            {
                                intCodigoUF = 905;
                            }
                            break;
                    }
                    break;
            }

            // The numeric code is the fallback label for the error message when no list entry
            // matches.
            string strEstado = intCodigoUF.ToString();
            // The list is loaded on every call. An empty result is treated below as a missing
            // WebService.xml.
            clsWebServiceProxy.CarregaWebServicesList();

            if (clsWebServiceProxy.webServicesList.Count==0)
                throw new Exception("Lista de webservices não foi processada verifique se o arquivo 'WebService.xml' existe na pasta WSDL do PDV");

            // The list is filtered by ID, which may be a replaced contingency ID rather than the
            // state code.
            var webServicesEstado = from p in clsWebServiceProxy.webServicesList where p.ID == intCodigoUF select p;

            foreach (webServices p in webServicesEstado)
            {
                // Only the first matching entry is used, because the loop breaks after handling
                // it.
                if (p.ID == intCodigoUF)
                {
                    // Each service maps to one WSDL property of the entry. Homologation reads
                    // LocalHomologacao and any other environment reads LocalProducao. Services not
                    // listed leave strEndWSDL empty.
                    switch (eServico)
                    {
                        case enumServicos.ConsultaCadastroContribuinte:
                            strEndWSDL = eTipoAmbiente == enumTipoAmbiente.taHomologacao ? p.LocalHomologacao.NFeConsultaCadastro : p.LocalProducao.NFeConsultaCadastro;
                            break;
                        case enumServicos.NFeEnviarLote2:
                            strEndWSDL = eTipoAmbiente == enumTipoAmbiente.taHomologacao ? p.LocalHomologacao.NFeAutorizacao : p.LocalProducao.NFeAutorizacao;
                            break;
                        case enumServicos.NFeEnviarLote:
                        case enumServicos.DPECEnviar:
                            strEndWSDL = eTipoAmbiente == enumTipoAmbiente.taHomologacao ? p.LocalHomologacao.NFeRecepcao : p.LocalProducao.NFeRecepcao;
                            break;
                        case enumServicos.NFeInutilizarNumeros:
                            strEndWSDL = eTipoAmbiente == enumTipoAmbiente.taHomologacao ? p.LocalHomologacao.NFeInutilizacao : p.LocalProducao.NFeInutilizacao;
                            break;
                        case enumServicos.NFePedidoConsultaSituacao:
                            strEndWSDL = eTipoAmbiente == enumTipoAmbiente.taHomologacao ? p.LocalHomologacao.NFeConsulta : p.LocalProducao.NFeConsulta;
                            break;
                        // DPEC queries share the NFeConsulta WSDL with the situation query.
                        case enumServicos.DPECConsultar:
                            strEndWSDL = eTipoAmbiente == enumTipoAmbiente.taHomologacao ? p.LocalHomologacao.NFeConsulta : p.LocalProducao.NFeConsulta;
                            break;
                        case enumServicos.NFeConsultaStatusServico:
                            strEndWSDL = eTipoAmbiente == enumTipoAmbiente.taHomologacao ? p.LocalHomologacao.NFeStatusServico : p.LocalProducao.NFeStatusServico;
                            break;
                        case enumServicos.NFePedidoSituacaoLote:
                            strEndWSDL = eTipoAmbiente == enumTipoAmbiente.taHomologacao ? p.LocalHomologacao.NFeRetRecepcao : p.LocalProducao.NFeRetRecepcao;
                            break;
                        case enumServicos.NFePedidoSituacaoLote2:
                            strEndWSDL = eTipoAmbiente == enumTipoAmbiente.taHomologacao ? p.LocalHomologacao.NFeRetAutorizacao : p.LocalProducao.NFeRetAutorizacao;
                            break;
                        // All four event services use the same event-reception WSDL, so the event
                        // type only changes the schema set by the caller.
                        case enumServicos.EventoCancelamento:
                        case enumServicos.EventoCCe:
                        case enumServicos.EventoEPEC:
                        case enumServicos.EventoRecepcao:
                            strEndWSDL = eTipoAmbiente == enumTipoAmbiente.taHomologacao ? p.LocalHomologacao.NFeRecepcaoEvento : p.LocalProducao.NFeRecepcaoEvento;
                            break;
                        case enumServicos.NFeConsultaNFDest:
                            strEndWSDL = eTipoAmbiente == enumTipoAmbiente.taHomologacao ? p.LocalHomologacao.NFeConsultaNFeDest : p.LocalProducao.NFeConsultaNFeDest;
                            break;
                        case enumServicos.NFeDownload:
                            strEndWSDL = eTipoAmbiente == enumTipoAmbiente.taHomologacao ? p.LocalHomologacao.NFeDownload : p.LocalProducao.NFeDownload;
                            break;
                        case enumServicos.EventoManifestacaoDest:
                            strEndWSDL = eTipoAmbiente == enumTipoAmbiente.taHomologacao ? p.LocalHomologacao.NFeManifDest : p.LocalProducao.NFeManifDest;
                            break;
                        // AKI eh QRCODE...
                        case enumServicos.NFeConsultaQrCode:
                            strEndWSDL = eTipoAmbiente == enumTipoAmbiente.taHomologacao ? p.LocalHomologacao.NFeConsultaQrCode : p.LocalProducao.NFeConsultaQrCode;
                            break;
                    }

                    // The label is only used in the error message at the end, which reads "estado
                    // EPEC", "estado DPEC" or "estado de <name>".
                    if (eTipoEmissao == enumTipoEmissao.teEPECeDPEC) strEstado = eServico == enumServicos.EventoEPEC ? "EPEC" : "DPEC";
                    else strEstado = "de " + p.Nome;

                    break;
                }
            }

            // For NFC-e, a companion file is tried next to the normal WSDL, but only when that
            // base file exists. First "<name>_C<ext>", then "<name>_C<code><ext>": for example
            // "NFeAutorizacao.wsdl" with code 35 tries "NFeAutorizacao_C.wsdl" and then
            // "NFeAutorizacao_C35.wsdl".
            if (booNFCe && !string.IsNullOrEmpty(strEndWSDL) && System.IO.File.Exists(strEndWSDL))
            {
                string ArquivoComplementoWSDL = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(strEndWSDL), System.IO.Path.GetFileNameWithoutExtension(strEndWSDL) + "_C" + System.IO.Path.GetExtension(strEndWSDL));
                if (File.Exists(ArquivoComplementoWSDL))
                {
                    strEndWSDL = ArquivoComplementoWSDL;
                }
                else
                {
                    // The code here is the possibly replaced intCodigoUF, so under contingency it
                    // is 902–906 rather than the state code.
                    ArquivoComplementoWSDL = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(strEndWSDL), System.IO.Path.GetFileNameWithoutExtension(strEndWSDL) + "_C" + intCodigoUF.ToString() + System.IO.Path.GetExtension(strEndWSDL));
                    if (File.Exists(ArquivoComplementoWSDL))
                    {
                        strEndWSDL = ArquivoComplementoWSDL;
                    }
                }
            }

            string ambiente;
            // The QR-code service result is returned without checks, even when empty or not an
            // existing file.
            if (eServico != enumServicos.NFeConsultaQrCode)
            {
                // An empty path or a path to a missing file ends in an exception, and nothing is
                // returned.
                if (string.IsNullOrEmpty(strEndWSDL) || (!string.IsNullOrEmpty(strEndWSDL) && !File.Exists(strEndWSDL)))
                {
                    // A non-empty path whose file is absent gets the short "does not exist"
                    // message naming the file.
                    if (!File.Exists(strEndWSDL) && !string.IsNullOrEmpty(strEndWSDL))
                        throw new Exception("O arquivo \"" + strEndWSDL + "\" não existe.");
                    // For an environment other than the two listed, the message shows an empty
                    // environment name.
                    ambiente = string.Empty;
                    switch (eTipoAmbiente)
                    {
                        case enumTipoAmbiente.taProducao:
                            ambiente = "produção";
                            break;
                        case enumTipoAmbiente.taHomologacao:
                            ambiente = "homologação";
                            break;
                    }
                    // Reached when strEndWSDL is empty: no entry for the ID, or the service is not
                    // mapped for it.
                    throw new Exception("Não foi encontrado o arquivo WSDL do estado " + strEstado + " para o serviço " + eServico + " no ambiente de " + ambiente + ".\nArquivo: " + strEndWSDL);
                }
            }

            return strEndWSDL;
        }


        /// <summary>
        /// Inutiliza uma sequencia númerica no web service
        /// </summary>
        /// <returns>Filho do XmlRetorno</returns>
        public retInutNFe NFeInutilizacao(pedInut DadosPedInut)
        {
            // Replaced again in ReciboNFeInutilizacao after the call.
            dadosRecInutNFe = new retInutNFe();

            Servico = enumServicos.NFeInutilizarNumeros;

            //Define qual o serviço que será utilizado e traz os objetos necessários para ser serializado
            clsWebServiceProxy wsProxy;
            // tpAmb goes through Convert.ToInt32 and the model enum through GetHashCode, so both
            // reach DefinirWS as numbers. The model arrives as digits text such as "65".
            wsProxy = DefinirWS(Servico, DadosPedInut.cUF, Convert.ToInt32(DadosPedInut.tpAmb), DadosPedInut.tpEmis, DadosPedInut.versao, DadosPedInut.mod.GetHashCode().ToString());

            object dynObj;
            object nfeCabecMsg;
            // As with authorization, PR uses the clsInutilizacao3 types and every other state uses
            // clsNfeInutilizacao.
            if (DadosPedInut.cUF == (int)Objetos.enumUFCodigoIBGE.PR)
            {
                dynObj = new ClassesServico.clsInutilizacao3.NfeInutilizacao3(wsProxy.UrlServico);
                nfeCabecMsg = new ClassesServico.clsInutilizacao3.nfeCabecMsg();
            }
            else
            {
                dynObj = new ClassesServico.clsNfeInutilizacao.NfeInutilizacao2(wsProxy.UrlServico);
                nfeCabecMsg = new ClassesServico.clsNfeInutilizacao.nfeCabecMsg();
            }

            // This path writes cUF as text through reflection, and a missing property throws
            // NullReferenceException.
            nfeCabecMsg.GetType().GetProperty("cUF").SetValue(nfeCabecMsg, DadosPedInut.cUF.ToString(), null);
            nfeCabecMsg.GetType().GetProperty("versaoDados").SetValue(nfeCabecMsg, DadosPedInut.versao, null);

            //Invoca o método
            string strMetodo = wsProxy.NomeMetodoWS[0];
            // The schema type is set for the voiding request before invoking.
            oInvocarObj.TipoSchema = enumSchema.NFEinutNFe;
            // "-ped-inu" and "-inu" are the request and response file suffixes for voiding.
            oInvocarObj.Invocar(wsProxy, dynObj, strMetodo, nfeCabecMsg, this, "-ped-inu", "-inu");
            // Passing 0 means the raw XML is not copied into xmlInut.
            ReciboNFeInutilizacao(strXmlRetorno,0);

            return dadosRecInutNFe;
        }

        /// <summary>
        /// Consulta uma Nota no Web-Service
        /// </summary>
        /// <returns>Filho do XmlRetorno</returns>
        public retConsNFe NFeConsultaNFe(consNFe DadosConsNFe)
        {
            // Both result objects are reset because the authorized case below also fills dadosRec.
            dadosRecConsNFe = new retConsNFe();
            dadosRec = new retEnviNFe();

            Servico = enumServicos.NFePedidoConsultaSituacao;

            //Define qual o serviço que será utilizado e traz os objetos necessários para ser serializado
            clsWebServiceProxy wsProxy;
            // The conversions match NFeInutilizacao: tpAmb through Convert.ToInt32 and the model
            // as numeric text.
            wsProxy = DefinirWS(Servico, DadosConsNFe.cUF, Convert.ToInt32(DadosConsNFe.tpAmb), DadosConsNFe.tpEmis, DadosConsNFe.versao, DadosConsNFe.mod.GetHashCode().ToString());

            //Passa a URL para a classe de serviço
            ClassesServico.clsNfeConsulta.NfeConsulta2 servicoConsulta = new ClassesServico.clsNfeConsulta.NfeConsulta2(wsProxy.UrlServico);

            //Atribui os dados necessário para a chave do xml
            ClassesServico.clsNfeConsulta.nfeCabecMsg nfeCabecMsg = new ClassesServico.clsNfeConsulta.nfeCabecMsg();
            nfeCabecMsg.cUF = DadosConsNFe.cUF.ToString();
            nfeCabecMsg.versaoDados = DadosConsNFe.versao;

            //Invoca o método
            string strMetodo = wsProxy.NomeMetodoWS[0];
            // The schema type is set for the situation query before invoking.
            oInvocarObj.TipoSchema = enumSchema.NFEconsSitNFe;
            // "-ped" and "-ret" are the request and response file suffixes for the query.
            oInvocarObj.Invocar(wsProxy, servicoConsulta, strMetodo, nfeCabecMsg, this, "-ped", "-ret");
            // Stores the raw XML in xmlRet and reads the top-level status fields.
            ReciboConsultaNFe(strXmlRetorno);

            //Analisa se a consulta foi feita com sucesso
            if (dadosRecConsNFe.cStat == "100")
            {

                // Runs only when cStat is the text "100". ReciboNFe finds no retEnviNFe in a query
                // response, falls back to retConsSitNFe and reads infProt wherever it sits in the
                // document, and that result becomes protNFe.
                ReciboNFe(strXmlRetorno, 0);
                dadosRecConsNFe.protNFe = dadosRec;
            }
            return dadosRecConsNFe;
        }

        /// <summary>
        /// Faz o tratamento do recibo da NFe
        /// </summary>
        /// <param name="strXml">Recebe o xml do Retorno</param>
        private void ReciboNFe(string strXml, int painel)
        {
            // Each parse starts from a fresh object, so fields missing in this response never keep
            // values from an earlier one.
            dadosRec = new retEnviNFe();

            XmlDocument xmlRetorno = new XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities. Malformed XML
            // still throws XmlException.
            xmlRetorno.XmlResolver = null;
            xmlRetorno.LoadXml(strXml);

            XmlNodeList retEnviNFe;
            // Painel 0 is the web-service path with a retEnviNFe root. Any other value expects an
            // nfeProc root.
            if (painel == 0)
            {
                retEnviNFe = xmlRetorno.GetElementsByTagName("retEnviNFe");
            }
            else
            {
                retEnviNFe = xmlRetorno.GetElementsByTagName("nfeProc");
            }

            // If neither root is found, retConsSitNFe is tried. When none of the three exist, the
            // loop below does nothing and dadosRec keeps its defaults.
            if (retEnviNFe.Count == 0)
                retEnviNFe = xmlRetorno.GetElementsByTagName("retConsSitNFe");
            

            // The six fields below are read without a count check, so a root missing any of them
            // throws NullReferenceException. cUF and tpAmb must also be numeric text.
            foreach (XmlNode enviNFe in retEnviNFe)
            {
                XmlElement eEnviNFe = (XmlElement)enviNFe;
                dadosRec.cStat = eEnviNFe.GetElementsByTagName(enumResources.cStat.ToString())[0].InnerText;
                dadosRec.cUF = Convert.ToInt32(eEnviNFe.GetElementsByTagName(enumResources.cUF.ToString())[0].InnerText);
                dadosRec.dhRecbto = eEnviNFe.GetElementsByTagName(enumResources.dhRecbto.ToString())[0].InnerText;
                dadosRec.tpAmb = Convert.ToInt32(eEnviNFe.GetElementsByTagName(enumResources.tpAmb.ToString())[0].InnerText);
                dadosRec.verAplic = eEnviNFe.GetElementsByTagName(enumResources.verAplic.ToString())[0].InnerText;
                dadosRec.xMotivo = eEnviNFe.GetElementsByTagName(enumResources.xMotivo.ToString())[0].InnerText;

                // infRec – relativo ao resultado do processamento assíncrono
                XmlNodeList infRec = xmlRetorno.GetElementsByTagName("infRec");
                
                foreach (XmlNode inf in infRec)
                {
                    XmlElement eInfRec = (XmlElement)inf;
                    if (eInfRec.GetElementsByTagName(enumResources.nRec.ToString()).Count > 0)
                        dadosRec.infRec.nRec = eInfRec.GetElementsByTagName(enumResources.nRec.ToString())[0].InnerText;
                    if (eInfRec.GetElementsByTagName(enumResources.tMed.ToString()).Count > 0)
                        dadosRec.infRec.tMed = Convert.ToInt32(eInfRec.GetElementsByTagName(enumResources.tMed.ToString())[0].InnerText);
                }

                // infProt – relativo ao resultado do processamento
                XmlNodeList infProt = xmlRetorno.GetElementsByTagName("infProt");
                foreach (XmlNode inf in infProt)
                {
                    XmlElement eInfProt = (XmlElement)inf;
                    if (eInfProt.GetElementsByTagName(enumResources.nProt.ToString()).Count > 0)
                        dadosRec.infProt.nProt = eInfProt.GetElementsByTagName(enumResources.nProt.ToString())[0].InnerText;
                    if (eInfProt.GetElementsByTagName(enumResources.chNFe.ToString()).Count > 0)
                        dadosRec.infProt.chNFe = eInfProt.GetElementsByTagName(enumResources.chNFe.ToString())[0].InnerText;
                    if (eInfProt.GetElementsByTagName(enumResources.cStat.ToString()).Count > 0)
                        dadosRec.infProt.cStat = eInfProt.GetElementsByTagName(enumResources.cStat.ToString())[0].InnerText;
                    if (eInfProt.GetElementsByTagName(enumResources.dhRecbto.ToString()).Count > 0)
                        dadosRec.infProt.dhRecbto = eInfProt.GetElementsByTagName(enumResources.dhRecbto.ToString())[0].InnerText;
                    if (eInfProt.GetElementsByTagName(enumResources.digVal.ToString()).Count > 0)
                        dadosRec.infProt.digVal = eInfProt.GetElementsByTagName(enumResources.digVal.ToString())[0].InnerText;
                    if (eInfProt.GetElementsByTagName(enumResources.tpAmb.ToString()).Count > 0)
                        dadosRec.infProt.tpAmb = Convert.ToInt32(eInfProt.GetElementsByTagName(enumResources.tpAmb.ToString())[0].InnerText);
                    if (eInfProt.GetElementsByTagName(enumResources.verAplic.ToString()).Count > 0)
                        dadosRec.infProt.verAplic = eInfProt.GetElementsByTagName(enumResources.verAplic.ToString())[0].InnerText;
                    if (eInfProt.GetElementsByTagName(enumResources.xMotivo.ToString()).Count > 0)
                        dadosRec.infProt.xMotivo = eInfProt.GetElementsByTagName(enumResources.xMotivo.ToString())[0].InnerText;
                }
            }
        }

        /// <summary>
        /// Faz o tratamento do recibo do Evento
        /// </summary>
        /// <param name="strXml">Recebe o xml do Retorno</param>
        private void ReciboEvento(string strXml)
        {
            // A fresh object, so values from an earlier event response never carry over.
            dadosRecEnvento = new retEvento();
            
            XmlDocument xmlRetorno = new XmlDocument();
            xmlRetorno.XmlResolver = null;
            xmlRetorno.LoadXml(strXml);

            // The raw response is kept before parsing, so xmlCanc is filled even when the parse
            // below throws partway.
            dadosRecEnvento.infEvento.xmlCanc = strXml;

            XmlNodeList retEnvEvento = xmlRetorno.GetElementsByTagName("retEnvEvento");

            foreach (XmlNode envEvento in retEnvEvento)
            {
                XmlElement eEnvEvento = (XmlElement)envEvento;
                // The five top-level fields have no count check, so a retEnvEvento without cStat,
                // cOrgao, tpAmb, verAplic or xMotivo throws. cOrgao and tpAmb must be numeric.
                dadosRecEnvento.cStat = eEnvEvento.GetElementsByTagName(enumResources.cStat.ToString())[0].InnerText;
                dadosRecEnvento.cOrgao = Convert.ToInt32(eEnvEvento.GetElementsByTagName(enumResources.cOrgao.ToString())[0].InnerText);
                dadosRecEnvento.tpAmb = Convert.ToInt32(eEnvEvento.GetElementsByTagName(enumResources.tpAmb.ToString())[0].InnerText);
                dadosRecEnvento.verAplic = eEnvEvento.GetElementsByTagName(enumResources.verAplic.ToString())[0].InnerText;
                dadosRecEnvento.xMotivo = eEnvEvento.GetElementsByTagName(enumResources.xMotivo.ToString())[0].InnerText;

                // infEvento is looked up in the whole document, so with several events in one
                // response the last one's values are what remain.
                XmlNodeList infEvento = xmlRetorno.GetElementsByTagName("infEvento");
                foreach (XmlNode inf in infEvento)
                {
                    XmlElement eInfEvento = (XmlElement)inf;
                    if (eInfEvento.GetElementsByTagName(enumResources.chNFe.ToString()).Count > 0)
                        dadosRecEnvento.infEvento.chNFe = eInfEvento.GetElementsByTagName(enumResources.chNFe.ToString())[0].InnerText;

                    if (eInfEvento.GetElementsByTagName(enumResources.cStat.ToString()).Count > 0)
                        dadosRecEnvento.infEvento.cStat = eInfEvento.GetElementsByTagName(enumResources.cStat.ToString())[0].InnerText;

                    if (eInfEvento.GetElementsByTagName(enumResources.dhRegEvento.ToString()).Count > 0)
                        dadosRecEnvento.infEvento.dhRegEvento = eInfEvento.GetElementsByTagName(enumResources.dhRegEvento.ToString())[0].InnerText;

                    if (eInfEvento.GetElementsByTagName(enumResources.tpAmb.ToString()).Count > 0)
                        dadosRecEnvento.infEvento.tpAmb = Convert.ToInt32(eInfEvento.GetElementsByTagName(enumResources.tpAmb.ToString())[0].InnerText);

                    if (eInfEvento.GetElementsByTagName(enumResources.verAplic.ToString()).Count > 0)
                        dadosRecEnvento.infEvento.verAplic = eInfEvento.GetElementsByTagName(enumResources.verAplic.ToString())[0].InnerText;

                    if (eInfEvento.GetElementsByTagName(enumResources.xMotivo.ToString()).Count > 0)
                        dadosRecEnvento.infEvento.xMotivo = eInfEvento.GetElementsByTagName(enumResources.xMotivo.ToString())[0].InnerText;

                    if (eInfEvento.GetElementsByTagName(enumResources.cOrgao.ToString()).Count > 0)
                        dadosRecEnvento.infEvento.cOrgao = Convert.ToInt32(eInfEvento.GetElementsByTagName(enumResources.cOrgao.ToString())[0].InnerText);

                    if (eInfEvento.GetElementsByTagName(enumResources.nProt.ToString()).Count > 0)
                        dadosRecEnvento.infEvento.nProt = eInfEvento.GetElementsByTagName(enumResources.nProt.ToString())[0].InnerText;

                    if (eInfEvento.GetElementsByTagName(enumResources.tpEvento.ToString()).Count > 0)
                        dadosRecEnvento.infEvento.tpEvento = eInfEvento.GetElementsByTagName(enumResources.tpEvento.ToString())[0].InnerText;

                    if (eInfEvento.GetElementsByTagName(enumResources.xEvento.ToString()).Count > 0)
                        dadosRecEnvento.infEvento.xEvento = eInfEvento.GetElementsByTagName(enumResources.xEvento.ToString())[0].InnerText;
                }
            }
        }

        /// <summary>
        /// Faz o tratamento do StatusServico
        /// </summary>
        /// <param name="strXml">Recebe o xml do Retorno</param>
        private void ReciboStatusServico(string strXml)
        {
            // Every field below is guarded, so a response with none of them returns an object with
            // only defaults.
            dadosRecConsStatServ = new retConsStatServ();
            
            XmlDocument xmlRetorno = new XmlDocument();
            xmlRetorno.XmlResolver = null;
            xmlRetorno.LoadXml(strXml);

            XmlNodeList retConsStatServ;
            // Only a retConsStatServ root is read. Any other root leaves the fresh object empty.
            retConsStatServ = xmlRetorno.GetElementsByTagName("retConsStatServ");

            foreach (XmlNode aux in retConsStatServ)
            {
                XmlElement eAux = (XmlElement)aux;
                if (eAux.GetElementsByTagName(enumResources.cStat.ToString()).Count > 0)
                    dadosRecConsStatServ.cStat = eAux.GetElementsByTagName(enumResources.cStat.ToString())[0].InnerText;

                if (eAux.GetElementsByTagName(enumResources.cUF.ToString()).Count > 0)
                    dadosRecConsStatServ.cUF = Convert.ToInt32(eAux.GetElementsByTagName(enumResources.cUF.ToString())[0].InnerText);

                if (eAux.GetElementsByTagName(enumResources.tpAmb.ToString()).Count > 0)
                    dadosRecConsStatServ.tpAmb = Convert.ToInt32(eAux.GetElementsByTagName(enumResources.tpAmb.ToString())[0].InnerText);

                if (eAux.GetElementsByTagName(enumResources.verAplic.ToString()).Count > 0)
                    dadosRecConsStatServ.verAplic = eAux.GetElementsByTagName(enumResources.verAplic.ToString())[0].InnerText;

                if (eAux.GetElementsByTagName(enumResources.xMotivo.ToString()).Count > 0)
                    dadosRecConsStatServ.xMotivo = eAux.GetElementsByTagName(enumResources.xMotivo.ToString())[0].InnerText;

                if (eAux.GetElementsByTagName(enumResources.dhRecbto.ToString()).Count > 0)
                    dadosRecConsStatServ.dhRecbto = eAux.GetElementsByTagName(enumResources.dhRecbto.ToString())[0].InnerText;

                // tMed is converted to int, so non-numeric text throws FormatException.
                if (eAux.GetElementsByTagName(enumResources.tMed.ToString()).Count > 0)
                    dadosRecConsStatServ.tMed = Convert.ToInt32(eAux.GetElementsByTagName(enumResources.tMed.ToString())[0].InnerText);
            }
        }


        /// <summary>
        /// Faz o tratamento da Inutilização
        /// </summary>
        /// <param name="strXml">Recebe o xml do Retorno</param>
        private void ReciboNFeInutilizacao(string strXml, int painel = 0)
        {
            // Fresh object per parse. The default painel of 0 skips storing the raw XML.
            dadosRecInutNFe = new retInutNFe();
            
            XmlDocument xmlRetorno = new XmlDocument();
            xmlRetorno.XmlResolver = null;
            xmlRetorno.LoadXml(strXml);

            XmlNodeList retInutNFe = xmlRetorno.GetElementsByTagName("retInutNFe");

            // Only the panel path keeps the whole response in xmlInut.
            if (painel == 1)
            {
                dadosRecInutNFe.xmlInut = strXml;
            }
            
            foreach (XmlNode inutNFe in retInutNFe)
            {
                XmlElement eInutNFe = (XmlElement)inutNFe;
                // Every field is optional. cUF and tpAmb, when present, must be numeric text.
                if (eInutNFe.GetElementsByTagName(enumResources.tpAmb.ToString()).Count > 0)
                    dadosRecInutNFe.tpAmb = Convert.ToInt32(eInutNFe.GetElementsByTagName(enumResources.tpAmb.ToString())[0].InnerText);

                if (eInutNFe.GetElementsByTagName(enumResources.verAplic.ToString()).Count > 0)
                    dadosRecInutNFe.verAplic = eInutNFe.GetElementsByTagName(enumResources.verAplic.ToString())[0].InnerText;

                if (eInutNFe.GetElementsByTagName(enumResources.cStat.ToString()).Count > 0)
                    dadosRecInutNFe.cStat = eInutNFe.GetElementsByTagName(enumResources.cStat.ToString())[0].InnerText;
                
                if (eInutNFe.GetElementsByTagName(enumResources.xMotivo.ToString()).Count > 0)
                    dadosRecInutNFe.xMotivo = eInutNFe.GetElementsByTagName(enumResources.xMotivo.ToString())[0].InnerText;
                
                if (eInutNFe.GetElementsByTagName(enumResources.cUF.ToString()).Count > 0)
                    dadosRecInutNFe.cUF = Convert.ToInt32(eInutNFe.GetElementsByTagName(enumResources.cUF.ToString())[0].InnerText);

                if (eInutNFe.GetElementsByTagName(enumResources.nProt.ToString()).Count > 0)
                    dadosRecInutNFe.nProt = eInutNFe.GetElementsByTagName(enumResources.nProt.ToString())[0].InnerText;

                if (eInutNFe.GetElementsByTagName(enumResources.dhRecbto.ToString()).Count > 0)
                    dadosRecInutNFe.dhRecbto = eInutNFe.GetElementsByTagName(enumResources.dhRecbto.ToString())[0].InnerText;
            }
        }

        /// <summary>
        /// Faz o tratamento do recibo de consulta da NFe
        /// </summary>
        /// <param name="strXml">Recebe o xml do Retorno</param>
        private void ReciboConsultaNFe(string strXml)
        {
            // Fresh object per parse. The raw XML is kept in xmlRet even when no retConsSitNFe
            // root is found.
            dadosRecConsNFe = new retConsNFe();
            
            XmlDocument xmlRetorno = new XmlDocument();
            xmlRetorno.XmlResolver = null;
            xmlRetorno.LoadXml(strXml);

            dadosRecConsNFe.xmlRet = strXml;

            XmlNodeList retConsNFe = xmlRetorno.GetElementsByTagName("retConsSitNFe");

            foreach (XmlNode consNFe in retConsNFe)
            {
                XmlElement eConsNFe = (XmlElement)consNFe;
                // Every field is optional, so an empty or unexpected response gives an object with
                // only xmlRet set.
                if (eConsNFe.GetElementsByTagName(enumResources.cStat.ToString()).Count > 0)
                    dadosRecConsNFe.cStat = eConsNFe.GetElementsByTagName(enumResources.cStat.ToString())[0].InnerText;

                if (eConsNFe.GetElementsByTagName(enumResources.cUF.ToString()).Count > 0)
                    dadosRecConsNFe.cUF = Convert.ToInt32(eConsNFe.GetElementsByTagName(enumResources.cUF.ToString())[0].InnerText);

                if (eConsNFe.GetElementsByTagName(enumResources.tpAmb.ToString()).Count > 0)
                    dadosRecConsNFe.tpAmb = Convert.ToInt32(eConsNFe.GetElementsByTagName(enumResources.tpAmb.ToString())[0].InnerText);

                if (eConsNFe.GetElementsByTagName(enumResources.verAplic.ToString()).Count > 0)
                    dadosRecConsNFe.verAplic = eConsNFe.GetElementsByTagName(enumResources.verAplic.ToString())[0].InnerText;

                if (eConsNFe.GetElementsByTagName(enumResources.xMotivo.ToString()).Count > 0)
                    dadosRecConsNFe.xMotivo = eConsNFe.GetElementsByTagName(enumResources.xMotivo.ToString())[0].InnerText;
            }
        }

        /// <summary>
        /// Grava o retorno dos serviços.
        /// </summary>
        /// <param name="pFinalArqEnvio">Final do nome do arquivo de envio</param>
        /// <param name="pFinalArqRetorno">Final do nome do arquivo de retorno</param>
        public void XmlRetorno(string pFinalArqEnvio,string pFinalArqRetorno)
        {
            // Writes the response held in strXmlRetorno, using NomeArquivoXML as the source path
            // and the two suffixes for the sent and received file names.
            clsGerarXmlRet gerarXmlRet = new clsGerarXmlRet();
            gerarXmlRet.DirXMLDadosMsg = NomeArquivoXML;
            gerarXmlRet.XmlRetorno(pFinalArqEnvio,pFinalArqRetorno,strXmlRetorno);
        }

        /// <summary>
        /// Método para Envio de NFe via "Painel".
        /// </summary>
        /// <returns>retorna dados de envio</returns>
        public retEnviNFe NFeEnviarPainel(string url)
        {
            // ReciboNFe replaces this object again after the call.
            dadosRec = new retEnviNFe();

            clsLerXML xmlDados = new clsLerXML();
            // Only cUF is used from the file here, to choose the header type.
            xmlDados.Nfe(NomeArquivoXML);

            // Filled by reference, but the parse below reads strXmlRetorno instead, so the
            // response must reach this instance through the this argument.
            string arqXMLRetorno = "";

            object nfeCabecMsg;
            // The header is created but none of its fields are set, unlike the web-service path.
            if (Convert.ToInt32(xmlDados.DadosNfe.cUF) == (int)Objetos.enumUFCodigoIBGE.PR)
            {
                nfeCabecMsg = new ClassesServico.clsAutorizacao3.nfeCabecMsg();
            }
            else
            {
                nfeCabecMsg = new ClassesServico.clsAutorizacao.nfeCabecMsg();
            }

            oInvocarObj.TipoSchema = enumSchema.NFEenviNFe;
            // Mode 0 sends the file to the given URL with no extra parameters, using the same
            // "-env" and "-rec" suffixes as NFeEnviarLote.
            oInvocarObj.ArquivoPainel(url, 0, "", nfeCabecMsg, this, "-env", "-rec", ref arqXMLRetorno, "");

            // Painel 1 makes ReciboNFe look for an nfeProc root, falling back to retConsSitNFe.
            ReciboNFe(this.strXmlRetorno, 1);
            return this.dadosRec;
        }


        /// <summary>
        /// Inuntilidade via Painel
        ///     
        ///       MODELO   55, 65
        ///       ANO      12, 13, 14
        ///       SERIE    1A999N
        ///       CNPJ     12345678901234
        ///       NINICIAL 1...999999999
        ///       NFINAL   1...999999999       
        ///       UF       12, 13
        /// </summary>
        /// <param name="url">Endereço do SSN</param>
        /// <param name="DadosPedInut"></param>
        /// <returns></returns>
        public retInutNFe NFeInutilizacaoPainel(string url, pedInut DadosPedInut)
        {
            // Replaced again in ReciboNFeInutilizacao after the call.
            dadosRecInutNFe = new retInutNFe();


            // Receives the response by reference and is parsed directly, unlike NFeEnviarPainel,
            // which reads strXmlRetorno.
            string xRetorno = "";

            // Query string for the panel. It starts with "&", the justification is URL-encoded and the
            // other values are appended as they are, for example
            // "&JUSTIFICATIVA=...&MODELO=65&ANO=14&SERIE=1&CNPJ=...&NINICIAL=1&NFINAL=10&UF=35&AMBIENTE=2".
            // The model and environment go in as numbers through GetHashCode.
            string parameters =    "&JUSTIFICATIVA="
                                 + HttpUtility.UrlEncode(DadosPedInut.xJust)
                                 + "&MODELO="
                                 + DadosPedInut.mod.GetHashCode()
                                 + "&ANO="
                                 + DadosPedInut.ano
                                 + "&SERIE="
                                 + DadosPedInut.serie
                                 + "&CNPJ="
                                 + DadosPedInut.CNPJ
                                 + "&NINICIAL="
                                 + DadosPedInut.nNFIni
                                 + "&NFINAL="
                                 + DadosPedInut.nNFFin
                                 + "&UF="
                                 + DadosPedInut.cUF
                                 + "&AMBIENTE="
                                 + DadosPedInut.tpAmb.GetHashCode();

            // Mode 1 sends the query string built above, with this passed in both object positions
            // and no file suffixes.
            oInvocarObj.ArquivoPainel(url, 1, parameters, this, this, "", "", ref xRetorno, "");
            // Painel 1 also keeps the raw response in xmlInut.
            ReciboNFeInutilizacao(xRetorno, 1);

            return (this.dadosRecInutNFe);
        }

        /// <summary>
        /// Cancelamento via Painel
        /// </summary>
        public retEvento NFeCancelamentoPainel(string url, Evento DadosEvento)
        {
            dadosRecInutNFe = new retInutNFe();
            // Reset so values from an earlier event response are not returned. ReciboEvento also
            // replaces this object.
            this.dadosRecEnvento = new retEvento();
            
            // Servico is set and passed to ArquivoPainel in the position where the other panel
            // calls pass a header or this.
            Servico = enumServicos.EventoCancelamento;

            string xRetorno = "";

            // Only the justification is URL-encoded. Protocol, key and cOrgao are added as they
            // are, and the environment enum goes in as its number, for example
            // "&PROTOCOLO=...&CHAVE=...&JUSTIFICATIVA=...&UF=35&AMBIENTE=2".
            string parameters =
                                   "&PROTOCOLO="
                                 +  DadosEvento.nProt
                                 + "&CHAVE="
                                 + DadosEvento.chNFe 
                                 + "&JUSTIFICATIVA=" 
                                 + HttpUtility.UrlEncode(DadosEvento.xJust)
                                 + "&UF="
                                 + DadosEvento.cOrgao
                                 + "&AMBIENTE="
                                 + DadosEvento.tpAmb.GetHashCode();

            // Mode 2 sends the cancellation with the same "-canc-env" and "-canc-rec" suffixes as
            // the web-service path, and the response comes back in xRetorno.
            oInvocarObj.ArquivoPainel(url, 2, parameters, this, Servico, "-canc-env", "-canc-rec", ref xRetorno, "");

            // The raw panel response is kept in infEvento.xmlCanc, and the retEnvEvento rules
            // apply, so a root missing a required field throws.
            ReciboEvento(xRetorno);

            return (this.dadosRecEnvento);
        }
    }
}
