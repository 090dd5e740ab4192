/*
 * Base class for the integration tests. The first instance starts an in-process server on port
 * 5080 that every test then shares. Each instance builds its own clsIxledorNFe writing to a new
 * temporary folder, using the NFe folder and test certificate next to the test binaries. Helpers
 * build a one-item NFC-e, a number-skipping request, a consultation and a cancellation event, and
 * find or read the files the library writes. Parallel runs are disabled for the assembly, so tests
 * run one at a time and the static server and number counter are never touched concurrently.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;
using ZalreRo;
using ZalreRo.ClassesNFe;
using ZalreRo.Objetos;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalreRo.Tests
{
    /// <summary>
    /// O stand-in (SefazStub) no localhost:5080, em processo, e um clsIxledorNFe configurado como
    /// um chamador o faria: pasta NFe da compilação, pasta de destino nova e certificado de teste.
    /// </summary>
    public abstract class Ambiente
    {
        public const string UrlPainel = "http://localhost:5080/painel";
        /// <summary>
        /// Static, so one server lives for the whole run and is never stopped here; every test sees
        /// the notes the earlier tests authorised.
        /// </summary>
        static SefazStub.Servidor servidor;
        /// <summary>
        /// Incremented before use, so the first note gets number 1001 and each later one a new
        /// number. This keeps access keys distinct, so the shared server does not reject a note as
        /// a duplicate (204).
        /// </summary>
        static int numero = 1000;

        protected readonly clsIxledorNFe nfe;

        protected Ambiente()
        {
            // Starting a second listener on the same port would fail, so only the first
            // constructor creates the server.
            if (servidor == null)
            {
                servidor = new SefazStub.Servidor();
                servidor.Iniciar(5080);
            }

            // A new GUID-named folder for each instance keeps each test's files apart, so Arquivo
            // can expect exactly one match.
            string destino = Path.Combine(Path.GetTempPath(), "zalrero-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(destino);

            nfe = new clsIxledorNFe();
            nfe.FolderNFe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NFe");
            nfe.FolderDestinoXml = destino;
            nfe.ArquivoCertificado = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "certificado-teste.pfx"));
            nfe.certpass = "1234";
            nfe.IDToken = "000001";
            nfe.CSCToken = "CSC-TESTE-123";
            nfe.IndSincrono = 1;
        }

        /// <summary>
        /// Uma NFC-e de um item, com número novo a cada chamada.
        /// </summary>
        protected static NFe NovaNFCe(int cUF = 41)
        {
            NFe nota = new NFe();
            nota.ide.cUF = cUF;
            nota.ide.cNF = 12345678;
            nota.ide.natOp = "VENDA";
            nota.ide.mod = enumMod.modNFCe;
            nota.ide.serie = 1;
            nota.ide.nNF = ++numero;
            nota.ide.dhEmi = "2026-12-13T10:00:00-03:00";
            nota.ide.tpNF = 1;
            nota.ide.idDest = 1;
            // The city and address follow cUF: 41 gives the PR values, and any other code gives
            // the SP ones, so a third state code would still get an SP address.
            nota.ide.cMunFG = cUF == 41 ? 4106902 : 3550308;
            nota.ide.tpImp = 4;
            nota.ide.tpEmis = enumTipoEmissao.teNormal;
            nota.ide.tpAmb = enumTipoAmbiente.taHomologacao;
            nota.ide.finNFe = 1;
            nota.ide.indFinal = 1;
            nota.ide.indPres = 1;
            nota.ide.verProc = "1.0";

            nota.emit.CNPJ = "12345678000195";
            nota.emit.xNome = "EMPRESA TESTE";
            nota.emit.enderEmit.xLgr = "RUA A";
            nota.emit.enderEmit.nro = "1";
            nota.emit.enderEmit.xBairro = "CENTRO";
            nota.emit.enderEmit.cMun = nota.ide.cMunFG;
            nota.emit.enderEmit.xMun = cUF == 41 ? "CURITIBA" : "SAO PAULO";
            nota.emit.enderEmit.UF = cUF == 41 ? "PR" : "SP";
            nota.emit.IE = "1234567890";
            nota.emit.CRT = 1;

            Det det = new Det();
            det.Prod.cProd = "001";
            det.Prod.xProd = "PRODUTO";
            det.Prod.NCM = "21069090";
            det.Prod.CFOP = 5102;
            det.Prod.uCom = "UN";
            det.Prod.qCom = 1;
            // 10.25 also appears in vProd, vUnTrib, the ICMS total, vNF and the payment; change
            // them together or the totals disagree.
            det.Prod.vUnCom = 10.25;
            det.Prod.vProd = 10.25;
            det.Prod.uTrib = "UN";
            det.Prod.qTrib = 1;
            det.Prod.vUnTrib = 10.25;
            det.Prod.indTot = 1;
            det.Imposto.ICMS.CSOSN = "102";
            nota.Det.Add(det);

            nota.Total.ICMSTot.vProd = 10.25;
            nota.Total.ICMSTot.vNF = 10.25;
            nota.Transp.modFrete = enumModalidadeFrete.mfSemFrete;
            nota.pag.Add(new pag { tPag = enumFormaPagamento.fpDinheiro, vPag = 10.25 });
            return nota;
        }

        protected static pedInut NovaInutilizacao(int nNFIni)
        {
            pedInut ped = new pedInut();
            ped.versao = "3.10";
            ped.tpAmb = enumTipoAmbiente.taHomologacao;
            ped.tpEmis = 1;
            ped.cUF = 41;
            ped.ano = 26;
            ped.CNPJ = "12345678000195";
            ped.mod = enumMod.modNFCe;
            ped.serie = 1;
            ped.nNFIni = nNFIni;
            // The range always covers two numbers, nNFIni and the next one.
            ped.nNFFin = nNFIni + 1;
            ped.xJust = "NUMERACAO PULADA POR FALHA NO SISTEMA";
            return ped;
        }

        protected retConsNFe Consultar(string chave)
        {
            consNFe cons = new consNFe();
            cons.chNFe = chave;
            // The state comes from the key's first two characters; for example, a key starting
            // with "41" gives cUF 41.
            cons.cUF = Convert.ToInt32(chave.Substring(0, 2));
            cons.mod = enumMod.modNFCe;
            cons.tpAmb = enumTipoAmbiente.taHomologacao;
            cons.tpEmis = 1;
            cons.versao = "3.10";
            cons.xServ = "CONSULTAR";
            return nfe.ConsultaNFe(cons);
        }

        protected string Arquivo(string nome)
        {
            // Single throws unless exactly one file of that name exists anywhere under the folder,
            // so a test that writes a name twice, or not at all, fails here.
            return Directory.GetFiles(nfe.FolderDestinoXml, nome, SearchOption.AllDirectories).Single();
        }

        protected static string DigestValue(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            // The one-argument lookup matches the qualified name, so a prefixed DigestValue
            // element would not be found and the indexing would fail.
            return doc.GetElementsByTagName("DigestValue")[0].InnerText;
        }

        protected static Evento NovoCancelamento(infProt prot)
        {
            Evento evento = new Evento();
            // cOrgao is the state taken from the key's first two digits, and mod is the text "65"
            // for the NFC-e model used by NovaNFCe.
            evento.cOrgao = Convert.ToInt32(prot.chNFe.Substring(0, 2));
            evento.tpAmb = enumTipoAmbiente.taHomologacao;
            evento.tpEmis = 1;
            evento.mod = "65";
            evento.CNPJ = "12345678000195";
            evento.chNFe = prot.chNFe;
            evento.dhEvento = "2026-12-13T11:00:00-03:00";
            // This must be the protocol returned when the note was authorised; the server's
            // Cancelar answers 222 for any other value.
            evento.nProt = prot.nProt;
            evento.xJust = "CANCELAMENTO POR ERRO DE DIGITACAO";
            return evento;
        }
    }
}
