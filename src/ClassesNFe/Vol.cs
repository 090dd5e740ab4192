using System.Collections.Generic;

namespace ZalreRo.ClassesNFe
{
    /// <summary>
    /// Unset qVol, pesoL and pesoB read as 0, not as absent.
    /// </summary>
    public class Vol
    {
        //0-1 Quantidade
        public int qVol;

        //0-1 Espécie (Texto que esteja contida dentro do XML, ex. Se for Grande colocar GRANDE, caso vá em branco não é impeditivo.)
        public string esp;

        //0-1 Marca
        public string marca;

        //0-1 Número
        public string nVol;

        //0-1 Peso Liquido
        public double pesoL;

        //0-1 Peso Bruto
        public double pesoB;

        //0-n Lacres (Colocar apenas para cada lacre, caso tenha mais de 1, caso contrário em branco)
        public List<Lacres> Lacres;

        public Vol()
        {
            // A volume without seals keeps an empty list rather than null.
            Lacres = new List<Lacres>();
        }
    }
}
