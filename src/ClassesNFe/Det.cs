/*
 * Bundles Prod, Imposto and impostoDevol with a text field; the constructor creates all three
 * objects, leaving only infAdProd null.
 */
namespace ZalreRo.ClassesNFe
{
    public class Det
    {
        public Prod Prod;
        public Imposto Imposto;
        public impostoDevol impostoDevol;
        public string infAdProd;

        public Det()
        {
            Prod = new Prod();
            Imposto = new Imposto();
            impostoDevol = new impostoDevol();
        }
    }
}
