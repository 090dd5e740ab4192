/*
 * Names of return-message fields such as cStat, xMotivo and nProt, numbered from 0 in declaration
 * order.
 */
namespace ZalreRo.Properties
{
    internal enum enumResources
    {
        cStat,
        cUF,
        dhRecbto,
        tpAmb,
        verAplic,
        xMotivo,
        nRec,
        tMed,
        nProt,
        chNFe,
        digVal,
        cOrgao,
        dhRegEvento,
        tpEvento,
        xEvento
    }
}
