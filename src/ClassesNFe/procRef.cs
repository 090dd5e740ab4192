namespace ZalreRo.ClassesNFe
{
    /// <summary>
    /// Both fields are plain strings; nothing here checks indProc against the listed codes.
    /// </summary>
    public class procRef
    {
        //1-1 Indicador da origem do processo
        //Preencher com “0” se for SEFAZ
        //Preencher com “1” se for Justiça Federal.
        //Preencher com “2” se for Justiça Estadual.
        //Preencher com “9” se for outros
        public string nProc;
        public string indProc;
    }
}
