/*
 * Plain data holder for an invoice number and three amounts; nothing here computes vLiq from vOrig
 * and vDesc.
 */
namespace ZalreRo.ClassesNFe
{
    public class Fat
    {
        public string nFat;
        public double vOrig;
        public double vDesc;
        public double vLiq;
    }
}
