/*
 * Plain record of an int, a double and an enumTipoCampo value.
 */
using ZalreRo.Objetos;


namespace ZalreRo.ClassesNFe
{
    public class fordia
    {
        public int dia;
        public double qtde;
        public enumTipoCampo qtde_Tipo;
    }
}
