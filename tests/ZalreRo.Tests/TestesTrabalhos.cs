/*
 * Runs each operation of the client once and checks the reply fields and the files written:
 * authorization, offline send and later resend, cancellation, status, number voiding,
 * consultation, QR code link, the Painel variants, and opening the certificate. The client `nfe`,
 * the note and request builders, `Consultar`, `DigestValue` and `Arquivo` come from the base class
 * `Ambiente`. Several tests first issue a note and then feed its key, XML or protocol into the
 * operation being tested.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Xunit;
using ZalreRo.Basicos;
using ZalreRo.ClassesNFe;
using ZalreRo.Objetos;

namespace ZalreRo.Tests
{
    /// <summary>
    /// Um teste por trabalho de clsIxledorNFe, contra o stand-in.
    /// </summary>
    public class TestesTrabalhos : Ambiente
    {
        /// <summary>
        /// The same flow runs for Paraná (41) and São Paulo (35); each protocol must begin with the
        /// UF that issued it.
        /// </summary>
        [Theory]
        [InlineData(41)]
        [InlineData(35)]
        public void Enviar_autoriza_a_NFCe_e_grava_o_arquivo_com_o_protocolo(int cUF)
        {
            NFe nota = NovaNFCe(cUF);
            infProt prot = nfe.Enviar(nota);

            Assert.Equal("100", prot.cStat);
            Assert.Equal(nota.infNFe.ID.Substring(3), prot.chNFe);
            Assert.StartsWith(cUF.ToString(), prot.nProt);
            // `digVal` must equal the digest of the returned signed XML.
            Assert.Equal(DigestValue(prot.xmlNFe), prot.digVal);
            // The "-Ass" file holds the note joined to its protocol, so the protocol number
            // appears in it.
            Assert.Contains("<nProt>" + prot.nProt + "</nProt>", File.ReadAllText(Arquivo(prot.chNFe + "-nfce-Ass.xml")));
            Assert.Contains("?chNFe=" + prot.chNFe + "&", prot.UrlDanfe);
        }

        [Fact]
        public void EnviarLote_em_contingencia_nao_envia_e_devolve_104_com_o_digest()
        {
            NFe nota = NovaNFCe();
            // Offline emission requires the contingency time and a justification alongside the
            // emission type.
            nota.ide.tpEmis = enumTipoEmissao.teOffLine;
            nota.ide.dhCont = "2026-12-13T09:00:00-03:00";
            nota.ide.xJust = "SEM CONEXAO COM A SEFAZ NO MOMENTO DA VENDA";
            nfe.Contigencia = true;

            retEnviNFe ret = nfe.EnviarLote(new List<NFe> { nota });

            // 104 both on the batch and on the note, with an empty protocol, means nothing reached
            // the server; the consultation answering 217 confirms the key is unknown there.
            Assert.Equal("104", ret.cStat);
            Assert.Equal("104", ret.infProt.cStat);
            Assert.Equal(nota.infNFe.ID.Substring(3), ret.infProt.chNFe);
            Assert.Equal(DigestValue(ret.infProt.xmlNFe), ret.infProt.digVal);
            Assert.Equal("", ret.infProt.nProt);
            Assert.Equal("217", Consultar(ret.infProt.chNFe).cStat);

            // Resending while still in contingency only repeats the local result, with the
            // justification returned as the message.
            infProt reenvio = nfe.EnviarContingencia(ret.infProt.chNFe, ret.infProt.xmlNFe, nota.ide.nNF, false);
            Assert.Equal("104", reenvio.cStat);
            Assert.Equal(ret.infProt.chNFe, reenvio.chNFe);
            Assert.Equal(ret.infProt.digVal, reenvio.digVal);
            Assert.Equal(nota.ide.xJust, reenvio.xMotivo);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void EnviarContingencia_envia_o_xml_emitido_offline(bool booAssinar)
        {
            NFe nota = NovaNFCe();
            nfe.Contigencia = true;
            infProt offline = nfe.Enviar(nota);
            string strXML = offline.xmlNFe;
            // For the re-signing case the signature and the QR code block are removed, so
            // `EnviarContingencia` has to sign and add them again.
            if (booAssinar)
            {
                XmlDocument xml = new XmlDocument();
                xml.LoadXml(offline.xmlNFe);
                XmlElement raiz = xml.DocumentElement;
                raiz.RemoveChild(raiz["Signature", "http://www.w3.org/2000/09/xmldsig#"]);
                raiz.RemoveChild(raiz["infNFeSupl", clsConstants.consNameSpaceNFe]);
                strXML = xml.OuterXml;
            }
            nfe.Contigencia = false;

            infProt prot = nfe.EnviarContingencia(offline.chNFe, strXML, nota.ide.nNF, booAssinar);

            Assert.Equal("100", prot.cStat);
            Assert.Equal(offline.chNFe, prot.chNFe);
            Assert.StartsWith("41", prot.nProt);
            // The digest is compared with the file written during the send, which holds the XML
            // actually signed in this run.
            Assert.Equal(DigestValue(File.ReadAllText(Arquivo(prot.chNFe + "-nfce.xml"))), prot.digVal);
        }

        [Fact]
        public void Cancelamento_registra_o_evento_e_grava_o_procEventoNFe()
        {
            infProt prot = nfe.Enviar(NovaNFCe());

            retEvento ret = nfe.Cancelamento(NovoCancelamento(prot));

            // 128 is the batch status and 135 the event status; afterwards the note consults as
            // 101, cancelled.
            Assert.Equal("128", ret.cStat);
            Assert.Equal("135", ret.infEvento.cStat);
            Assert.Equal(prot.chNFe, ret.infEvento.chNFe);
            Assert.StartsWith("41", ret.infEvento.nProt);
            Assert.Contains("<procEventoNFe", ret.infEvento.xmlCanc);
            Assert.Contains("<nProt>" + ret.infEvento.nProt + "</nProt>", ret.infEvento.xmlCanc);
            Assert.Equal("101", Consultar(prot.chNFe).cStat);
        }

        [Fact]
        public void ConsultaStatusServico_devolve_107_com_a_UF_e_o_ambiente_enviados()
        {
            consStatServ cons = new consStatServ();
            cons.cUF = 35;
            cons.tpAmb = 2;
            cons.tpEmis = 1;
            cons.versao = "3.10";
            cons.mod = "65";

            retConsStatServ ret = nfe.ConsultaStatusServico(cons);

            Assert.Equal("107", ret.cStat);
            Assert.Equal(35, ret.cUF);
            Assert.Equal(2, ret.tpAmb);
            Assert.Equal(1, ret.tMed);
        }

        [Theory]
        [InlineData(41)]
        [InlineData(35)]
        public void InutilizarNFe_homologa_a_faixa_e_grava_o_procInutNFe(int cUF)
        {
            pedInut ped = NovaInutilizacao(5000);
            ped.cUF = cUF;

            retInutNFe ret = nfe.InutilizarNFe(ped);

            Assert.Equal("102", ret.cStat);
            // The ID's UF field follows the request's `cUF`, while CNPJ, model, series and range
            // stay fixed.
            Assert.Equal("ID" + cUF + "261234567800019565001000005000000005001", ret.chNFe);
            Assert.StartsWith(cUF.ToString(), ret.nProt);
            Assert.Contains("<procInutNFe", ret.xmlInut);
            // `NovaInutilizacao(5000)` voids the two-number range 5000 to 5001.
            Assert.Contains("<nNFFin>5001</nNFFin>", ret.xmlInut);
        }

        [Fact]
        public void ConsultaNFe_devolve_o_protocolo_da_nota_autorizada()
        {
            infProt prot = nfe.Enviar(NovaNFCe());

            retConsNFe ret = Consultar(prot.chNFe);

            Assert.Equal("100", ret.cStat);
            Assert.Equal(prot.nProt, ret.protNFe.infProt.nProt);
            Assert.Equal(prot.digVal, ret.protNFe.infProt.digVal);
        }

        [Fact]
        public void MontaUrlQrCode_monta_o_mesmo_link_gravado_na_NFCe()
        {
            NFe nota = NovaNFCe(41);
            infProt prot = nfe.Enviar(nota);
            infProt inf = new infProt();
            inf.chNFe = prot.chNFe;
            inf.digVal = prot.digVal;

            // Rebuilding the link from only the key, the digest and the note must reproduce the
            // stored URL.
            nfe.MontaUrlQrCode(ref inf, nota);

            Assert.Equal(prot.UrlDanfe, inf.UrlDanfe);
            string parametros = inf.UrlDanfe.Substring(inf.UrlDanfe.IndexOf('?') + 1);
            // The hash covers every parameter before `&cHashQRCode=` followed by the CSC token,
            // and it is written in upper case.
            string semHash = parametros.Substring(0, parametros.IndexOf("&cHashQRCode="));
            Assert.EndsWith("&cHashQRCode=" + clsFuncoes.GenerateHasg(semHash + nfe.CSCToken).ToUpper(), parametros);
            // The digest goes into the link as upper-case hex of its text, not as the Base64
            // value.
            Assert.Contains("&digVal=" + prot.digVal.ToHexadecimal().ToUpper() + "&", parametros);
        }

        [Fact]
        public void EnviarPainel_autoriza_pelo_Painel_com_o_digest_da_nota_assinada()
        {
            infProt prot = nfe.EnviarPainel(NovaNFCe(), UrlPainel);

            Assert.Equal("100", prot.cStat);
            Assert.StartsWith("41", prot.nProt);
            Assert.Contains("<nfeProc", prot.xmlNFe);
            // The returned `digVal` must match the digest of the note file that was signed locally
            // before sending.
            Assert.Equal(DigestValue(File.ReadAllText(Arquivo(prot.chNFe + "-nfce.xml"))), prot.digVal);
            Assert.Contains("<nProt>" + prot.nProt + "</nProt>", File.ReadAllText(Arquivo(prot.chNFe + "-nfce-Ass.xml")));
            Assert.Contains("<Signature", File.ReadAllText(Arquivo(prot.chNFe + "-nfce-Ass.xml")));
        }

        [Fact]
        public void InutilizarPainel_homologa_a_faixa_pelo_Painel()
        {
            retInutNFe ret = nfe.InutilizarPainel(UrlPainel, NovaInutilizacao(6000));

            Assert.Equal("102", ret.cStat);
            // The range starting at 6000 yields "...000006000000006001" in the ID.
            Assert.Equal("ID41261234567800019565001000006000000006001", ret.chNFe);
            Assert.StartsWith("41", ret.nProt);
            Assert.Contains("<nNFIni>6000</nNFIni>", ret.xmlInut);
        }

        [Fact]
        public void CancelamentoPainel_cancela_a_nota_autorizada_pelo_Painel()
        {
            infProt prot = nfe.EnviarPainel(NovaNFCe(), UrlPainel);

            retEvento ret = nfe.CancelamentoPainel(UrlPainel, NovoCancelamento(prot));

            Assert.Equal("135", ret.infEvento.cStat);
            Assert.Equal(prot.chNFe, ret.infEvento.chNFe);
            // A Painel cancellation shows up in a direct consultation as 101.
            Assert.Equal("101", Consultar(prot.chNFe).cStat);
        }

        [Fact]
        public void DadosCertificado_abre_o_certificado_A1_do_arquivo()
        {
            var cert = nfe.DadosCertificado();

            // The subject must carry the company name followed by its CNPJ, and the certificate
            // must include its private key.
            Assert.Contains("EMPRESA TESTE:12345678000195", cert.Subject);
            Assert.True(cert.HasPrivateKey);
        }
    }
}
