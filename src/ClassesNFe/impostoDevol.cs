/*
 * Two double fields that start at zero, with no logic.
 */
namespace ZalreRo.ClassesNFe
{
    public class impostoDevol
    {
        public double pDevol;
        public double vIPIDevol;
    }
}
