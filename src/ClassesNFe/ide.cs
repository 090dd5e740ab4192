/*
 * Holds an invoice's identification group: numbering, type and environment codes, and date-time
 * strings in the format given by the field comments.
 */
using ZalreRo.Objetos;

namespace ZalreRo.ClassesNFe
{
    public class ide
    {
        public int cUF;
        public int cNF;
        public string natOp;
        public int indPag;
        public enumMod mod;
        public int serie;
        public int nNF;

        //1-1 Data e hora no formato AAAA-MM-DDThh:mm:ssTZD
        public string dhEmi;

        //0-1 Data e hora no formato AAAA-MM-DDThh:mm:ssTZD
        public string dhSaiEnt;
        public int tpNF;
        public int idDest;
        public int cMunFG;
        public int tpImp;
        /// <summary>
        /// tpEmis and tpAmb are enums that start at their zero value; the other codes are plain
        /// ints that also start at zero.
        /// </summary>
        public enumTipoEmissao tpEmis;
        public int cDV;
        public enumTipoAmbiente tpAmb;
        public int finNFe;
        public int indFinal;
        public int indPres;
        public int procEmi;
        public string verProc;

        //0-1 Somente em contingência
        public string dhCont;
        public string xJust;

        /// <summary>
        /// Text fields start empty, so dhSaiEnt, dhCont and xJust stay empty when unused.
        /// </summary>
        public ide()
        {
            natOp = string.Empty;
            dhEmi = string.Empty;
            dhSaiEnt = string.Empty;
            verProc = string.Empty;
            dhCont = string.Empty;
            xJust = string.Empty;
        }
    }
}
