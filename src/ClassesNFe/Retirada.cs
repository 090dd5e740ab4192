namespace ZalreRo.ClassesNFe
{
    public class Retirada
    {
        //1-1 Informar o CNPJ caso o local de retirada seja diferente
        //do endereço do remetente.
        public string CNPJ;

        /// <summary>
        /// Sits beside CNPJ; nothing here enforces that only one of the two is filled.
        /// </summary>
        public string CPF;

        //1-1 Logradouro
        public string xLgr;

        //1-1 Número
        public string nro;

        //0-1 Complemento
        public string xCpl;

        //1-1 Bairro
        public string xBairro;

        //1-1 Código do município
        public int cMun;

        //1-1 Nome do município
        public string xMun;

        //1-1 UF
        public string UF;
    }
}
