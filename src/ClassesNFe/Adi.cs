/*
 * Plain data record of public fields, with no logic or defaults.
 */
using ZalreRo.Objetos;

namespace ZalreRo.ClassesNFe
{
    public class Adi
    {
        public int nAdicao;
        public int nSeqAdi;
        public string cFabricante;
        public double vDescDI;
        public string nDraw;
    }
}
