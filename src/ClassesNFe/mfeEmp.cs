using ZalreRo.Objetos;

namespace ZalreRo.ClassesNFe
{
    /// <summary>
    /// Plain fields with no constructor: every string here starts null, and both enums start at
    /// their zero value.
    /// </summary>
    public class mfeEmp
    {
        public string CNPJSoftwareHouse;
      
        /// <summary>
        /// Código de ativação SAT
        /// </summary>
        public string CodigoAtivacaoSAT;   
        public string NumeroCaixa;

        /// <summary>
        /// Assinatura AC do estabelecimento
        /// </summary>
        public string SignACSAT;

        public string UnidadeFederativaCodigo;

        public IndRatISSQN IndRatISSQN;

        public RegTribISSQN RegTribISSQNSAT;
     }


}
