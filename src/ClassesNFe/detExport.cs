/*
 * detExport nests one exportInd that its constructor creates, so its fields can be set straight
 * away; nDraw stays null.
 */
namespace ZalreRo.ClassesNFe
{
    public class detExport
    {
        public string nDraw;
        public exportInd exportInd;

        public detExport()
        {
            exportInd = new exportInd();
        }
    }

    public  class exportInd
    {
        public string nRE;
        public string chNFe;
        public double qExport;
    }
}
