/*
 * Pair of a text field and a double amount, with no logic.
 */
namespace ZalreRo.ClassesNFe
{
    public class deduc
    {
        public string xDed;
        public double vDed;
    }
}
