/*
 * Tests the rules the issuing operations rest on: the access key and its modulo-11 digit, the XML
 * groups and signature, WSDL lookup, schema and event validation, failures with no server, proxy
 * and certificate checks, and replies for rejected, repeated and asynchronous sends. The client
 * `nfe`, the note builders and the file and consult helpers come from the base class `Ambiente`.
 * Several tests set static folders on `clsObjetos`, and later calls in the same test read them.
 * `CopiaPastaNFe` gives a test its own NFe folder, either to delete a WSDL or to point every
 * endpoint at an address where nothing listens.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography.Xml;
using System.Xml;
using Xunit;
using ZalreRo.Basicos;
using ZalreRo.ClassesNFe;
using ZalreRo.Objetos;
using ZalreRo.WebService;

namespace ZalreRo.Tests
{
    /// <summary>
    /// As regras em que os trabalhos se apoiam: chave de acesso, XML, esquemas, WSDL, erros.
    /// </summary>
    public class TestesRegras : Ambiente
    {
        /// <summary>
        /// The two rows differ only in nNF, so the key's zero-padded nine-digit number field
        /// ("000000002" vs "000000008") and the trailing check digit (6 vs 0) are the only parts
        /// that change.
        /// </summary>
        [Theory]
        [InlineData(2, "NFe41261212345678000195650010000000021123456786", 6)]
        [InlineData(8, "NFe41261212345678000195650010000000081123456780", 0)]
        public void GerarXmlNFe_calcula_a_chave_de_acesso_e_o_digito_modulo_11(int nNF, string ID, int cDV)
        {
            // GerarXmlNFe writes under the static `FolderXml`, so it is aimed at the test's output
            // folder, and the "NFe" subfolder is created before the file is written.
            clsObjetos.FolderXml = nfe.FolderDestinoXml;
            Directory.CreateDirectory(Path.Combine(nfe.FolderDestinoXml, "NFe"));
            NFe nota = NovaNFCe();
            nota.ide.nNF = nNF;

            clsGerarXmlEnv gerar = new clsGerarXmlEnv();
            gerar.GerarXmlNFe(nota, 0);

            // `infNFe.ID` carries the "NFe" prefix; the file name uses the bare 44-digit key,
            // hence `Substring(3)`.
            Assert.Equal(ID, nota.infNFe.ID);
            Assert.Equal(cDV, nota.ide.cDV);
            Assert.EndsWith(ID.Substring(3) + "-nfce.xml", gerar.FileName);
        }

        [Fact]
        public void GerarXmlNFe_escreve_todos_os_grupos_e_o_arquivo_assinado_vale_no_esquema()
        {
            // Fills every optional group once so that each one must be serialized and still pass
            // the schema.
            NFe nota = NovaNFCe();
            nota.dest.CPF = "12345678909";
            nota.dest.indIEDest = 9;
            nota.retirada = new Retirada { CNPJ = "12345678000195", xLgr = "RUA B", nro = "2", xBairro = "CENTRO", cMun = 4106902, xMun = "CURITIBA", UF = "PR" };
            nota.entrega = new Retirada { CPF = "12345678909", xLgr = "RUA C", nro = "3", xBairro = "CENTRO", cMun = 4106902, xMun = "CURITIBA", UF = "PR" };
            nota.autXML.Add(new autXML { CNPJ = "11111111000191" });

            Det det = nota.Det[0];
            DI di = new DI { nDI = "123", dDI = new DateTime(2026, 1, 2), xLocDesemb = "SANTOS", UFDesemb = "SP", dDesemb = new DateTime(2026, 1, 3), tpViaTransp = enumTipoViaTransp.vtMaritima, tpIntermedio = enumTipoIntermedio.tiContaPropria, cExportador = "EXP" };
            di.adi.Add(new Adi { nAdicao = 1, nSeqAdi = 1, cFabricante = "FAB" });
            det.Prod.DI.Add(di);
            detExport exp = new detExport();
            exp.exportInd.nRE = "123456789012";
            exp.exportInd.chNFe = nota.infNFe.ID;
            det.Prod.detExport.Add(exp);
            det.Prod.med.Add(new Med { nLote = "L1", qLote = 1, dFab = new DateTime(2026, 1, 1), dVal = new DateTime(2027, 1, 1), vPMC = 10 });
            det.Prod.arma.Add(new Arma { tpArma = enumTipoArma.taUsoPermitido, nSerie = 1, nCano = 2, descr = "ARMA" });
            det.Imposto.IPI.cEnq = "999";
            det.Imposto.IPI.CST = "50";
            det.Imposto.PIS.CST = "01";
            det.Imposto.COFINS.CST = "01";
            // `pDevol` of 100 is what makes the `impostoDevol` group with `vIPIDevol` appear in
            // the output.
            det.impostoDevol.pDevol = 100;
            det.infAdProd = "ITEM";

            nota.Transp.Transporta = new Transporta { CNPJ = "22222222000191", xNome = "TRANSPORTADORA" };
            nota.Transp.retTransp = new retTransp { vServ = 1, CFOP = 5353, cMunFG = 4106902 };
            nota.Transp.veicTransp = new veicTransp { placa = "ABC1234", UF = "PR" };
            nota.Transp.Reboque.Add(new Reboque { placa = "XYZ9876", UF = "PR" });
            Vol vol = new Vol { qVol = 1 };
            vol.Lacres.Add(new Lacres { nLacre = "L-1" });
            nota.Transp.Vol.Add(vol);
            nota.Cobr = new Cobr { Fat = new Fat { nFat = "1", vOrig = 10.25, vLiq = 10.25 } };
            nota.Cobr.Dup.Add(new Dup { nDup = "001", dVenc = new DateTime(2027, 1, 1), vDup = 10.25 });
            // Card brand and authorization code are what produce the `card` group under the
            // payment.
            nota.pag[0].tBand = enumBandeiraCartao.bcVisa;
            nota.pag[0].cAut = "AUT1";
            nota.InfAdic = new InfAdic { infCpl = "OBS" };
            nota.InfAdic.obsCont.Add(new obsCont { xCampo = "C", xTexto = "T" });
            nota.InfAdic.obsFisco.Add(new obsFisco { xCampo = "F", xTexto = "T" });
            nota.InfAdic.procRef.Add(new procRef { nProc = "P1", indProc = "0" });
            nota.cana = new cana { safra = "2026/2027", @ref = "12/2026" };
            // `tcDec3` formats the quantity with three decimals, so 1.5 is written as "1.500", as
            // checked below.
            nota.cana.forDia.Add(new fordia { dia = 1, qtde = 1.5, qtde_Tipo = enumTipoCampo.tcDec3 });
            nota.cana.deduc.Add(new deduc { xDed = "DEDUCAO", vDed = 1 });
            // Contingency mode makes `Enviar` sign and write the note without a server reply,
            // which leaves the signed file on disk to inspect.
            nfe.Contigencia = true;

            infProt prot = nfe.Enviar(nota);

            XmlDocument doc = new XmlDocument();
            // Whitespace must be kept as written, or the canonicalized content would no longer
            // match the stored digest and `CheckSignature` would fail.
            doc.PreserveWhitespace = true;
            doc.Load(Arquivo(prot.chNFe + "-nfce.xml"));
            // Each tag must occur exactly once. A missing group or a duplicated one both fail, and
            // the tag name is the failure message. `nSeqAdic` is the element written from the
            // `nSeqAdi` property.
            foreach (string tag in new[] { "dest", "retirada", "entrega", "autXML", "DI", "adi", "nSeqAdic", "detExport", "exportInd", "med", "arma", "IPITrib", "PISAliq", "COFINSAliq",
                "impostoDevol", "vIPIDevol", "infAdProd", "transporta", "retTransp", "veicTransp", "reboque", "vol", "lacres", "fat", "dup", "card", "obsCont", "obsFisco", "procRef", "forDia", "deduc" })
                Assert.True(doc.GetElementsByTagName(tag).Count == 1, tag);
            Assert.Equal("1.500", doc.GetElementsByTagName("qtde")[0].InnerText);
            // Date-only fields are written as yyyy-MM-dd, with no time part.
            Assert.Equal("2026-01-02", doc.GetElementsByTagName("dDI")[0].InnerText);
            // The QR code in the file must be the same URL that the call returned.
            Assert.Equal(prot.UrlDanfe, doc.GetElementsByTagName("qrCode")[0].InnerText);

            // `CheckSignature()` with no key argument verifies against the key found in the
            // signature's own KeyInfo.
            SignedXml assinatura = new SignedXml(doc);
            assinatura.LoadXml((XmlElement)doc.GetElementsByTagName("Signature")[0]);
            Assert.True(assinatura.CheckSignature());
        }

        [Fact]
        public void DefLocalWSDL_remapeia_a_contingencia_e_recusa_o_que_nao_ha()
        {
            clsObjetos.FolderNFe = nfe.FolderNFe;
            clsServicos servicos = new clsServicos();

            // With the final flag set, homologation in Paraná resolves to the authorization WSDL
            // file.
            Assert.EndsWith("NfeAutorizacao3.wsdl", servicos.DefLocalWSDL(41, enumTipoAmbiente.taHomologacao, enumTipoEmissao.teNormal, "3.10", enumServicos.NFeEnviarLote2, true));
            Exception producao = Assert.Throws<Exception>(() => servicos.DefLocalWSDL(41, enumTipoAmbiente.taProducao, enumTipoEmissao.teNormal, "3.10", enumServicos.NFeConsultaStatusServico, false));
            Assert.StartsWith("Não foi encontrado o arquivo WSDL do estado de Paraná para o serviço NFeConsultaStatusServico no ambiente de produção", producao.Message);
            // SVC-RS contingency is looked up under code 902 rather than the issuer's UF, and the
            // message names that code.
            Exception svc = Assert.Throws<Exception>(() => servicos.DefLocalWSDL(41, enumTipoAmbiente.taHomologacao, enumTipoEmissao.teSVCRS, "3.10", enumServicos.NFeEnviarLote2, false));
            Assert.Contains("estado 902 ", svc.Message);

            // A fresh copy is used so that deleting a WSDL does not touch the shared NFe folder.
            clsObjetos.FolderNFe = CopiaPastaNFe(null);
            File.Delete(Path.Combine(clsObjetos.FolderNFe, "WSDL", "NfeStatusServico2.wsdl"));
            // UF 35 has an entry for this service, but its file was just deleted, so the error is
            // the missing-file message and not the missing-entry one.
            Exception arquivo = Assert.Throws<Exception>(() => servicos.DefLocalWSDL(35, enumTipoAmbiente.taHomologacao, enumTipoEmissao.teNormal, "3.10", enumServicos.NFeConsultaStatusServico, false));
            Assert.EndsWith("NfeStatusServico2.wsdl\" não existe.", arquivo.Message);
        }

        [Fact]
        public void clsValidarXML_aponta_o_xml_invalido_o_esquema_ausente_e_eventos_mesclados()
        {
            clsObjetos.FolderNFe = nfe.FolderNFe;
            string arquivo = Path.Combine(nfe.FolderDestinoXml, "invalido.xml");
            // Text "STATUS" in `xServ` fails the status-request schema while staying well-formed
            // XML.
            File.WriteAllText(arquivo, "<consStatServ versao=\"3.10\" xmlns=\"" + clsConstants.consNameSpaceNFe + "\"><tpAmb>2</tpAmb><xServ>STATUS</xServ></consStatServ>");
            clsValidarXML validar = new clsValidarXML();
            validar.TipoSchema = enumSchema.NFEconsStatServ;

            Assert.StartsWith("XML INCONSISTENTE!", validar.ValidarArqXML(arquivo, "3.10"));
            // Code 1 marks an XML that does not match its schema; code 3, below, comes from a
            // version that has no schema in the folder.
            Assert.Equal(1, validar.CodigoRetorno);
            validar.ValidarArqXML(arquivo, "9.99");
            Assert.Equal(3, validar.CodigoRetorno);

            DadosenvEvento eventos = new DadosenvEvento();
            // The two keys differ only in the 35th character, the emission-type position the error
            // message refers to: 1 versus 9.
            eventos.eventos.Add(new Evento { chNFe = new string('1', 34) + "1" + new string('1', 9), tpEvento = enumTpEventos.tpEvCancelamentoNFe });
            eventos.eventos.Add(new Evento { chNFe = new string('1', 34) + "9" + new string('1', 9), tpEvento = enumTpEventos.tpEvCancelamentoNFe });
            Assert.StartsWith("Não é possivel mesclar chaves com tipo de emissão", Assert.Throws<Exception>(() => validar.ValidaEvento(eventos)).Message);
            // Once the emission types no longer differ, the next check to fail is mixed event
            // types.
            eventos.eventos[1].tpEvento = enumTpEventos.tpEvEPEC;
            Assert.StartsWith("Não é possivel mesclar tipos de eventos", Assert.Throws<Exception>(() => validar.ValidaEvento(eventos)).Message);
            // With both events set to EPEC, the remaining check requires tpEmis 4 in the key;
            // these keys carry 1.
            eventos.eventos[0].tpEvento = enumTpEventos.tpEvEPEC;
            Assert.StartsWith("Tipo de emissão no XML deve ser \"Contingência EPEC/DPEC\" (tpEmis=4), mas está informado \"Normal\" (tpEmis=1)", Assert.Throws<Exception>(() => validar.ValidaEvento(eventos)).Message);
        }

        [Fact]
        public void Sem_servidor_Cancelamento_e_InutilizarNFe_respondem_pelo_catch_e_o_status_lanca_erro()
        {
            // Every WSDL endpoint is rewritten to port 5099, where nothing answers, so each call
            // fails at transport.
            nfe.FolderNFe = CopiaPastaNFe("localhost:5099");
            // Proxies cached in the static `WSProxy` are cleared before and after the test, so
            // endpoints from earlier tests are neither reused here nor left for later ones.
            clsObjetos.WSProxy.Clear();
            try
            {
                infProt prot = new infProt();
                prot.chNFe = "41261212345678000195650010000000021123456786";
                prot.nProt = "410000000000001";

                retEvento canc = nfe.Cancelamento(NovoCancelamento(prot));
                // Cancellation catches the failure and returns a reply whose message reports the
                // error and whose `xmlCanc` still holds the request that was sent.
                Assert.Equal("Erro ao realizar cancelamento.", canc.infEvento.xMotivo);
                Assert.Contains("<envEvento", canc.infEvento.xmlCanc);

                retInutNFe inut = nfe.InutilizarNFe(NovaInutilizacao(7000));
                Assert.Equal("999", inut.cStat);
                // Even on failure the ID is built as "ID" + UF 41 + year 26 + CNPJ + model 65 +
                // series 001 + start 000007000 + end 000007001.
                Assert.Equal("ID41261234567800019565001000007000000007001", inut.chNFe);

                consStatServ cons = new consStatServ { cUF = 41, tpAmb = 2, tpEmis = 1, versao = "3.10", mod = "65" };
                // The status query does not catch the failure; it throws.
                Assert.StartsWith("Link de Comunicação com a Sefaz não disponivel", Assert.Throws<Exception>(() => nfe.ConsultaStatusServico(cons)).Message);
            }
            finally
            {
                clsObjetos.WSProxy.Clear();
            }
        }

        [Fact]
        public void EnviarDadosPainel_envia_o_arquivo_dado_como_primeira_chamada()
        {
            NFe nota = NovaNFCe();
            nfe.Contigencia = true;
            infProt offline = nfe.Enviar(nota);
            nfe.Contigencia = false;
            // With the static XML folder cleared, the only source for the note is the file path
            // passed in.
            clsObjetos.FolderXml = null;

            retEnviNFe ret = nfe.EnviarDadosPainel(null, Arquivo(offline.chNFe + "-nfce.xml"), nota.ide.nNF, UrlPainel);

            Assert.Equal("100", ret.infProt.cStat);
            Assert.Equal(offline.chNFe, ret.infProt.chNFe);
        }

        [Fact]
        public void clsProxy_usa_o_servidor_e_a_porta_informados()
        {
            IWebProxy proxy = clsProxy.DefinirProxy("proxy.teste", "", "", 3128);

            // An empty user and password still yield an HTTP proxy at the given host and port.
            Assert.Equal(new Uri("http://proxy.teste:3128/"), proxy.GetProxy(new Uri("http://sefaz.teste/NfeStatusServico2")));
        }

        [Fact]
        public void DadosCertificado_recusa_senha_vazia()
        {
            nfe.certpass = "";

            Assert.Equal("Senha nao definida para abertura do certificado digital.", Assert.Throws<Exception>(() => nfe.DadosCertificado()).Message);
        }

        [Fact]
        public void Nota_alterada_depois_de_assinada_e_recusada_com_297()
        {
            NFe nota = NovaNFCe();
            nfe.Contigencia = true;
            infProt offline = nfe.Enviar(nota);
            nfe.Contigencia = false;

            // Changing the product name after signing breaks the digest, so the server answers 297
            // and gives no protocol.
            infProt prot = nfe.EnviarContingencia(offline.chNFe, offline.xmlNFe.Replace("<xProd>PRODUTO</xProd>", "<xProd>OUTRO</xProd>"), nota.ide.nNF, false);

            Assert.Equal("297", prot.cStat);
            Assert.Equal("", prot.nProt);
        }

        [Fact]
        public void Segundo_envio_da_mesma_nota_e_respondido_pela_consulta_sem_reenvio()
        {
            NFe nota = NovaNFCe();
            infProt primeiro = nfe.Enviar(nota);

            // The second `Enviar` of the same key gets cStat 100 and the first protocol number,
            // not a new authorization.
            infProt segundo = nfe.Enviar(nota);

            Assert.Equal("100", segundo.cStat);
            Assert.Equal(primeiro.nProt, segundo.nProt);
        }

        [Fact]
        public void Envio_assincrono_devolve_103_com_o_recibo()
        {
            // `IndSincrono` 0 selects asynchronous sending, which answers 103 with a receipt
            // instead of a protocol.
            nfe.IndSincrono = 0;

            retEnviNFe ret = nfe.EnviarLote(new List<NFe> { NovaNFCe() });

            Assert.Equal("103", ret.cStat);
            Assert.StartsWith("41", ret.infRec.nRec);
        }

        /// <summary>
        /// Cópia da pasta NFe; com endereco, os WSDL apontam para ele em vez do stand-in.
        /// </summary>
        string CopiaPastaNFe(string endereco)
        {
            // Copies every file under the NFe folder into one folder inside the output folder. A
            // later call overwrites files of the same name, and files left from an earlier call
            // remain.
            string pasta = Path.Combine(nfe.FolderDestinoXml, "NFe-copia");
            foreach (string arquivo in Directory.GetFiles(nfe.FolderNFe, "*", SearchOption.AllDirectories))
            {
                // The relative path is cut at the source folder's length plus one separator, which
                // assumes `FolderNFe` has no trailing separator.
                string destino = Path.Combine(pasta, arquivo.Substring(nfe.FolderNFe.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(destino));
                // Only the literal "localhost:5080" is replaced, and each file is rewritten as
                // text, whether or not it contains that address.
                File.WriteAllText(destino, endereco == null ? File.ReadAllText(arquivo) : File.ReadAllText(arquivo).Replace("localhost:5080", endereco));
            }
            return pasta;
        }
    }
}
