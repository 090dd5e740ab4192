namespace ZalreRo.ClassesNFe
{
    /// <summary>
    /// Na NFC-e o destinatário é opcional: o grupo só é escrito com CNPJ, CPF ou idEstrangeiro.
    /// </summary>
    public class dest
    {
        public string CNPJ;
        public string CPF;
        public string idEstrangeiro;
        public string xNome;
        public Endereco enderDest;
        public int indIEDest;
        public string IE;
        public string ISUF;
        public string IM;
        public string email;

        public dest()
        {
            CNPJ = string.Empty;
            CPF = string.Empty;
            idEstrangeiro = string.Empty;
            xNome = string.Empty;
            enderDest = new Endereco();
            IE = string.Empty;
            ISUF = string.Empty;
            IM = string.Empty;
            email = string.Empty;
        }
    }
}
