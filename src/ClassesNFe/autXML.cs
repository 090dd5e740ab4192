/*
 * Pairs CNPJ and CPF string properties; both start null and nothing checks them.
 */
namespace ZalreRo.ClassesNFe
{
    public class autXML
    {
        public string CNPJ { get; set; }
        public string CPF { get; set; }
    }
}
