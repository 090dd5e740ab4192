/*
 * Same shape as obsCont: two strings without logic or defaults.
 */
namespace ZalreRo.ClassesNFe
{
    public class obsFisco
    {
        public string xCampo;
        public string xTexto;
    }
}
