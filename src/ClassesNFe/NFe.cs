/*
 * Defines the root object of an invoice, which holds every top-level group, and infNFe, which
 * holds the layout version and the ID.
 */
using System.Collections.Generic;

namespace ZalreRo.ClassesNFe
{
    public class NFe
    {
        public infNFe infNFe;
        public ide ide;
        public emit emit;
        public dest dest;
        /// <summary>
        /// retirada and entrega share the Retirada type.
        /// </summary>
        public Retirada retirada;
        public Retirada entrega;
        public List<autXML> autXML;
        public List<Det> Det;
        public Total Total;
        public Transp Transp;
        public Cobr Cobr;
        public List<pag> pag;
        public InfAdic InfAdic;
        public cana cana;

        /// <summary>
        /// retirada, entrega, Cobr, InfAdic e cana são grupos opcionais: ficam nulos até serem atribuídos.
        /// </summary>
        public NFe()
        {
            infNFe = new infNFe();
            ide = new ide();
            emit = new emit();
            dest = new dest();
            // Lists start empty rather than null, so items, payments and autXML entries can be
            // added directly.
            autXML = new List<autXML>();
            Det = new List<Det>();
            Total = new Total();
            Transp = new Transp();
            pag = new List<pag>();
        }
    }

    public class infNFe
    {
        public double Versao;
        public string ID;

        public infNFe()
        {
            // The default layout version 3.10 is held as a double, and the ID starts empty.
            Versao = 3.10;
            ID = string.Empty;
        }
    }
}
