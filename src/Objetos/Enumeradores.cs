/*
 * Enumerations for invoice fields and for choosing services. Most members carry explicit numbers
 * equal to the codes they stand for in the NF-e layout, such as model 55 or 65, state 41 or event
 * 110111, so casting a member to int gives the code to write. enumServicos, enumSchema,
 * enumPlataformaSO and IndRatISSQN have no explicit numbers and count from 0 in declaration order.
 * The using brings in the EnumDescription attribute placed on each emission type.
 */
using ZalreRo.Basicos;

namespace ZalreRo.Objetos
{
    public enum enumTipoAmbiente
    {
        taProducao = 1,
        taHomologacao = 2
    }

    /// <summary>
    /// The values are the model codes themselves, so (int)enumMod.modNFCe is 65.
    /// </summary>
    public enum enumMod
    {
        modNFe = 55,
        modNFCe = 65
    }

    /// <summary>
    /// Numbered 1 to 9 with no gap; each member carries a Portuguese label through EnumDescription.
    /// </summary>
    public enum enumTipoEmissao
    {
        [EnumDescription("Normal")]
        teNormal = 1,
        [EnumDescription("Contingência FS-IA")]
        teFS = 2,
        [EnumDescription("Contingência SCAN")]
        teSCAN = 3,
        [EnumDescription("Contingência EPEC/DPEC")]
        teEPECeDPEC = 4,
        [EnumDescription("Contingência FS-DA")]
        teFSDA = 5,
        [EnumDescription("Contingência SVC-AN")]
        teSVCAN = 6,
        [EnumDescription("Contingência SVC-RS")]
        teSVCRS = 7,
        [EnumDescription("Contingência SVC-SP")]
        teSVCSP = 8,
        [EnumDescription("Contingência off-line da NFC-e")]
        teOffLine = 9
    }

    /// <summary>
    /// Six-digit event codes, so a cast to int gives the tpEvento value, 110111 for cancellation.
    /// </summary>
    public enum enumTpEventos
    {
        tpEvCancelamentoNFe = 110111,
        tpEvEPEC = 110140
    }

    /// <summary>
    /// Two-digit state codes that open every access key; the tests read cUF and cOrgao back from
    /// the first two characters of a key.
    /// </summary>
    public enum enumUFCodigoIBGE
    {
        SP = 35,
        PR = 41
    }

    /// <summary>
    /// No explicit values, so inserting a member renumbers every member after it.
    /// </summary>
    public enum enumServicos
    {
        NFeEnviarLote,
        NFeEnviarLote2,
        NFePedidoSituacaoLote,
        NFePedidoSituacaoLote2,
        NFePedidoConsultaSituacao,
        NFeConsultaStatusServico,
        NFeInutilizarNumeros,
        NFeConsultaNFDest,
        NFeDownload,
        NFeConsultaQrCode,
        ConsultaCadastroContribuinte,
        DPECEnviar,
        DPECConsultar,
        EventoCancelamento,
        EventoCCe,
        EventoEPEC,
        EventoRecepcao,
        EventoManifestacaoDest
    }

    public enum enumSchema
    {
        NFENFe,
        NFEenviNFe,
        NFEenvEvento110111,
        NFEconsStatServ,
        NFEinutNFe,
        NFEconsSitNFe
    }

    public enum enumPlataformaSO
    {
        Windows,
        Linux,
        MacOS
    }

    /// <summary>
    /// mfSemFrete is 9, not 3; the gap after 2 belongs to the code list.
    /// </summary>
    public enum enumModalidadeFrete
    {
        mfEmitente = 0,
        mfDestinatario = 1,
        mfTerceiros = 2,
        mfSemFrete = 9
    }

    /// <summary>
    /// The codes jump from 5 to 10, and 99 stands for any other form.
    /// </summary>
    public enum enumFormaPagamento
    {
        fpDinheiro = 1,
        fpCheque = 2,
        fpCartaoCredito = 3,
        fpCartaoDebito = 4,
        fpCreditoLoja = 5,
        fpValeAlimentacao = 10,
        fpValeRefeicao = 11,
        fpValePresente = 12,
        fpValeCombustivel = 13,
        fpOutro = 99
    }

    public enum enumBandeiraCartao
    {
        bcVisa = 1,
        bcMastercard = 2,
        bcAmericanExpress = 3,
        bcSorocred = 4,
        bcOutros = 99
    }

    public enum enumTipoArma
    {
        taUsoPermitido = 0,
        taUsoRestrito = 1
    }

    public enum enumTipoViaTransp
    {
        vtMaritima = 1,
        vtFluvial = 2,
        vtLacustre = 3,
        vtAerea = 4,
        vtPostal = 5,
        vtFerroviaria = 6,
        vtRodoviaria = 7,
        vtConduto = 8,
        vtMeiosProprios = 9,
        vtEntradaSaidaFicta = 10
    }

    public enum enumTipoIntermedio
    {
        tiContaPropria = 1,
        tiContaOrdem = 2,
        tiEncomenda = 3
    }

    /// <summary>
    /// Casas decimais com que fordia.qtde é escrito.
    /// </summary>
    public enum enumTipoCampo
    {
        /// <summary>
        /// Each number is its count of decimal places, so a member cast to int can serve directly
        /// as that count.
        /// </summary>
        tcInt = 0,
        tcDec2 = 2,
        tcDec3 = 3,
        tcDec4 = 4,
        tcDec10 = 10
    }

    public enum IndRatISSQN
    {
        S,
        N
    }

    /// <summary>
    /// Numbered 1 to 6; there is no member for 0.
    /// </summary>
    public enum RegTribISSQN
    {
        MicroempresaMunicipal = 1,
        Estimativa = 2,
        SociedadeProfissionais = 3,
        Cooperativa = 4,
        MicroempresarioIndividual = 5,
        MicroempresaEPP = 6
    }
}
