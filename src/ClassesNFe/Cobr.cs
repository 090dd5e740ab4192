/*
 * Groups one Fat with a list of Dup entries, each a number, due date and amount.
 */
namespace ZalreRo.ClassesNFe
{
    using System;
    using System.Collections.Generic;


    public class Cobr
    {
        public Fat Fat;
        public List<Dup> Dup;

        /// <summary>
        /// Dup starts empty so entries can be added at once, while Fat stays null until assigned.
        /// </summary>
        public Cobr()
        {
            Dup = new List<Dup>();
        }
    }

    public class Dup
    {
        public string nDup;
        public DateTime dVenc;
        public double vDup;
    }
}
