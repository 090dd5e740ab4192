namespace ZalreRo.ClassesNFe
{
    /// <summary>
    /// One trailer; Transp holds these in a list that starts empty.
    /// </summary>
    public class Reboque
    {
        //Reboque

        //1-1 Placa
        public string placa;

        //1-1 UF da placa
        public string UF;

        //0-1 RNTC (Este campo ficará em aberto, incluir somente se informação estiver no XML da NF-e.)
        public string RNTC;

    }
}
