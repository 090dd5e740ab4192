using System.IO;
using System.Xml;
using Xunit;
using ZalreRo.ClassesNFe;

namespace ZalreRo.Tests
{
    public class TestesTrabalhos : Ambiente
    {
        [Fact]
        public void Enviar_NFCe_PR()
        {
            NFe nota = NovaNFCe(41);
            infProt prot = nfe.Enviar(nota);

            Assert.Equal("100", prot.cStat);
            Assert.Equal(nota.infNFe.ID.Substring(3), prot.chNFe);
            Assert.StartsWith("41", prot.nProt);
        }
    }
}
