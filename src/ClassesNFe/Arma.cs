/*
 * Plain data record; tpArma is typed by an enum from ZalreRo.Objetos.
 */
using ZalreRo.Objetos;

namespace ZalreRo.ClassesNFe
{
    public class Arma
    {
        public enumTipoArma tpArma;
        public int nSerie;
        public int nCano;
        public string descr;
    }
}
