/*
 * Holds one product line of an invoice. Codes and descriptions are strings and quantities and
 * values are doubles. Repeating data (DI, detExport, med, arma) goes in lists that always exist
 * after construction.
 */
using System.Collections.Generic;

namespace ZalreRo.ClassesNFe
{
    public class Prod
    {
        public string cProd;
        public string cEAN;
        public string xProd;
        public string NCM;
        public string CEST;
        public string EXTIPI;
        public int CFOP;
        public string uCom;
        public double qCom;
        public double vUnCom;
        /// <summary>
        /// vProd is stored as given; nothing here derives it from qCom times vUnCom, nor vUnTrib
        /// from vProd and qTrib.
        /// </summary>
        public double vProd;
        public string cEANTrib;
        public string uTrib;
        public double qTrib;
        public double vUnTrib;
        public double vFrete;
        public double vSeg;
        public double vDesc;
        public double vOutro;
        public int indTot;
        public List<DI> DI;
        public List<detExport> detExport;
        public string xPed;
        public string nItemPed;
        public string nFCI;
        public List<Med> med;
        public List<Arma> arma;

        /// <summary>
        /// Every string and every list starts empty, so entries can be added without creating the
        /// list first; CFOP, indTot and the amounts start at zero.
        /// </summary>
        public Prod()
        {
            cProd = string.Empty;
            cEAN = string.Empty;
            xProd = string.Empty;
            NCM = string.Empty;
            CEST = string.Empty;
            EXTIPI = string.Empty;
            uCom = string.Empty;
            cEANTrib = string.Empty;
            uTrib = string.Empty;
            xPed = string.Empty;
            nItemPed = string.Empty;
            nFCI = string.Empty;
            DI = new List<DI>();
            detExport = new List<detExport>();
            med = new List<Med>();
            arma = new List<Arma>();
        }
    }
}
