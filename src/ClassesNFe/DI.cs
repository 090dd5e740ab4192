/*
 * Plain record whose only logic is a constructor that prepares the adi list of Adi entries.
 */
using ZalreRo.Objetos;
using System;
using System.Collections.Generic;


namespace ZalreRo.ClassesNFe
{
    public class DI
    {
        public string nDI;
        public DateTime dDI;
        public string xLocDesemb;
        public string UFDesemb;
        public DateTime dDesemb;
        public string cExportador;
        public enumTipoViaTransp tpViaTransp;
        public double vAFRMM;
        public enumTipoIntermedio tpIntermedio;
        public string CNPJ;
        public string UFTerceiro;
        public List<Adi> adi;

        /// <summary>
        /// Only adi is set here; the DateTime fields keep DateTime.MinValue and the strings stay
        /// null until assigned.
        /// </summary>
        public DI()
        {
            adi = new List<Adi>();
        }
    }
}
