/*
 * Holds two strings and an int tMed; the constructor sets both strings to empty and leaves tMed at
 * zero.
 */
namespace ZalreRo.ClassesNFe
{
    public class infRec
    {
        public string nRec { get; set; }
        public string dhRecbto { get; set; }
        public int tMed { get; set; }
        public infRec()
        {
            nRec = string.Empty;
            dhRecbto = string.Empty;
        }
    }
}
