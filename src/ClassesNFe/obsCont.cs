/*
 * Pair of xCampo and xTexto strings, both null until set.
 */
namespace ZalreRo.ClassesNFe
{
    public class obsCont
    {
        public string xCampo;
        public string xTexto;
    }
}
