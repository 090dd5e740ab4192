/*
 * Runs the library from start to finish as a point-of-sale program would. It sets up one
 * clsIxledorNFe with folders, certificate bytes, password and tokens, then checks service status,
 * builds and sends one NFC-e, queries it, cancels it and voids a range of numbers. Later steps
 * reuse values returned by earlier ones: the access key (chNFe), the protocol (nProt) and the
 * emitter CNPJ. So the calls must stay in this order. Results are only printed, and any exception
 * ends the program.
 */
using System;
using System.IO;
using ZalreRo;
using ZalreRo.ClassesNFe;
using ZalreRo.Objetos;

namespace Exemplo
{
    /// <summary>
    /// O que um PDV faz com a biblioteca: status do serviço, envio de uma NFC-e, consulta,
    /// cancelamento e inutilização de uma faixa, contra o stand-in em http://localhost:5080/.
    /// </summary>
    class Program
    {
        static void Main()
        {
            // Both the NFe folder and the .pfx file are resolved relative to the executable's
            // directory.
            string pasta = AppDomain.CurrentDomain.BaseDirectory;
            clsIxledorNFe nfe = new clsIxledorNFe();
            nfe.FolderNFe = Path.Combine(pasta, "NFe");
            // CreateDirectory returns the existing directory if there is one, so repeated runs
            // write their XML output into the same temp folder.
            nfe.FolderDestinoXml = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "zalrero-exemplo")).FullName;
            // The certificate is passed as raw .pfx bytes together with its password, not looked
            // up in a certificate store.
            nfe.ArquivoCertificado = File.ReadAllBytes(Path.Combine(pasta, "certificado-teste.pfx"));
            nfe.certpass = "1234";
            nfe.IDToken = "000001";
            nfe.CSCToken = "CSC-TESTE-123";
            nfe.IndSincrono = 1;

            consStatServ status = new consStatServ { cUF = 41, tpAmb = 2, tpEmis = 1, versao = "3.10", mod = "65" };
            retConsStatServ retStatus = nfe.ConsultaStatusServico(status);
            Console.WriteLine("Status do serviço: " + retStatus.cStat + " " + retStatus.xMotivo);

            NFe nota = new NFe();
            nota.ide.cUF = 41;
            // Random.Next excludes its upper bound, so cNF is an 8-digit number from 10000000 to
            // 99999998. GerarXmlNFe writes it as the last eight digits of the access key.
            nota.ide.cNF = new Random().Next(10000000, 99999999);
            nota.ide.natOp = "VENDA";
            nota.ide.mod = enumMod.modNFCe;
            nota.ide.serie = 1;
            nota.ide.nNF = 1;
            // GerarXmlNFe reads the key's year from characters 3–4 of this string and the month
            // from characters 6–7. The string must therefore start with the "yyyy-MM" pattern.
            nota.ide.dhEmi = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");
            nota.ide.tpNF = 1;
            nota.ide.idDest = 1;
            nota.ide.cMunFG = 4106902;
            nota.ide.tpImp = 4;
            nota.ide.tpEmis = enumTipoEmissao.teNormal;
            nota.ide.tpAmb = enumTipoAmbiente.taHomologacao;
            nota.ide.finNFe = 1;
            nota.ide.indFinal = 1;
            nota.ide.indPres = 1;
            nota.ide.verProc = "PDV 1.0";
            nota.emit.CNPJ = "12345678000195";
            nota.emit.xNome = "EMPRESA TESTE";
            nota.emit.enderEmit = new Endereco { xLgr = "RUA A", nro = "1", xBairro = "CENTRO", cMun = 4106902, xMun = "CURITIBA", UF = "PR" };
            nota.emit.IE = "1234567890";
            nota.emit.CRT = 1;
            Det det = new Det();
            // The figures agree with each other: qCom 2 × vUnCom 7.5 = vProd 15. The same 15 is
            // used for the total vProd, for vNF and for the payment vPag.
            det.Prod = new Prod { cProd = "001", xProd = "CAFE", NCM = "09012100", CFOP = 5102, uCom = "UN", qCom = 2, vUnCom = 7.5, vProd = 15, uTrib = "UN", qTrib = 2, vUnTrib = 7.5, indTot = 1 };
            // Only CSOSN is set, so GerarICMS takes its CSOSN branch. "102" falls to the default
            // case there, which writes ICMSSN102 with just orig and CSOSN.
            det.Imposto.ICMS.CSOSN = "102";
            nota.Det.Add(det);
            nota.Total.ICMSTot.vProd = 15;
            nota.Total.ICMSTot.vNF = 15;
            nota.Transp.modFrete = enumModalidadeFrete.mfSemFrete;
            nota.pag.Add(new pag { tPag = enumFormaPagamento.fpDinheiro, vPag = 15 });

            // The returned prot supplies the chNFe and nProt used by the query and the
            // cancellation below.
            infProt prot = nfe.Enviar(nota);
            Console.WriteLine("Envio: " + prot.cStat + " " + prot.xMotivo + " chave " + prot.chNFe + " protocolo " + prot.nProt);
            Console.WriteLine("QR Code: " + prot.UrlDanfe);

            retConsNFe consulta = nfe.ConsultaNFe(new consNFe { chNFe = prot.chNFe, cUF = 41, mod = enumMod.modNFCe, tpAmb = enumTipoAmbiente.taHomologacao, tpEmis = 1, versao = "3.10", xServ = "CONSULTAR" });
            Console.WriteLine("Consulta: " + consulta.cStat + " " + consulta.xMotivo);

            // The cancellation names the same key and the authorization protocol returned by
            // Enviar.
            Evento evento = new Evento { cOrgao = 41, tpAmb = enumTipoAmbiente.taHomologacao, tpEmis = 1, mod = "65", CNPJ = nota.emit.CNPJ, chNFe = prot.chNFe, nProt = prot.nProt };
            evento.dhEvento = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");
            evento.xJust = "CANCELAMENTO DE TESTE DO EXEMPLO";
            retEvento canc = nfe.Cancelamento(evento);
            Console.WriteLine("Cancelamento: " + canc.infEvento.cStat + " " + canc.infEvento.xMotivo + " protocolo " + canc.infEvento.nProt);

            // ano keeps only the last two digits of the year, and the Id formats it with "00". The
            // voided range 2–5 starts just after the number 1 used by the note above.
            pedInut inut = new pedInut { versao = "3.10", tpAmb = enumTipoAmbiente.taHomologacao, tpEmis = 1, cUF = 41, ano = DateTime.Now.Year % 100, CNPJ = nota.emit.CNPJ, mod = enumMod.modNFCe, serie = 1, nNFIni = 2, nNFFin = 5 };
            inut.xJust = "NUMERACAO PULADA POR FALHA NO SISTEMA";
            retInutNFe retInut = nfe.InutilizarNFe(inut);
            Console.WriteLine("Inutilização: " + retInut.cStat + " " + retInut.xMotivo + " protocolo " + retInut.nProt);
        }
    }
}
