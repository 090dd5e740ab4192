/*
 * Single-field record holding one nLacre string, with no defaults.
 */
namespace ZalreRo.ClassesNFe
{
    public class Lacres
    {
        public string nLacre;
    }
}
