/*
 * Holds two text fields and three lists of obsCont, obsFisco and procRef entries.
 */
namespace ZalreRo.ClassesNFe
{
    using System.Collections.Generic;


    public class InfAdic
    {
        public string infAdFisco;
        public string infCpl;
        public List<obsCont> obsCont;
        public List<obsFisco> obsFisco;
        public List<procRef> procRef;

        /// <summary>
        /// All three lists start empty so items can be appended directly, while infAdFisco and
        /// infCpl stay null.
        /// </summary>
        public InfAdic()
        {
            obsCont = new List<obsCont>();
            obsFisco = new List<obsFisco>();
            procRef = new List<procRef>();
        }
    }
}
