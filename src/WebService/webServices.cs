namespace ZalreRo.WebService
{
    /// <summary>
    /// Uma entrada de WSDL/WebService.xml: os arquivos WSDL de cada serviço de um estado (ou dos
    /// códigos 901 a 906) nos ambientes de homologação e produção.
    /// </summary>
    internal class webServices
    {
        public int ID { get; set; }
        public string Nome { get; set; }
        public URLws LocalHomologacao { get; set; }
        public URLws LocalProducao { get; set; }

        public webServices()
        {
            Nome = string.Empty;
            LocalHomologacao = new URLws();
            LocalProducao = new URLws();
        }
    }

    /// <summary>
    /// Caminho do WSDL de cada serviço; NFeConsultaQrCode guarda a própria URL de consulta do estado.
    /// </summary>
    internal class URLws
    {
        public string NFeConsultaCadastro { get; set; }
        public string NFeRecepcao { get; set; }
        public string NFeRetRecepcao { get; set; }
        public string NFeAutorizacao { get; set; }
        public string NFeRetAutorizacao { get; set; }
        public string NFeInutilizacao { get; set; }
        public string NFeConsulta { get; set; }
        public string NFeStatusServico { get; set; }
        public string NFeRecepcaoEvento { get; set; }
        public string NFeConsultaNFeDest { get; set; }
        public string NFeDownload { get; set; }
        public string NFeManifDest { get; set; }
        public string NFeConsultaQrCode { get; set; }

        public URLws()
        {
            NFeConsultaCadastro = string.Empty;
            NFeRecepcao = string.Empty;
            NFeRetRecepcao = string.Empty;
            NFeAutorizacao = string.Empty;
            NFeRetAutorizacao = string.Empty;
            NFeInutilizacao = string.Empty;
            NFeConsulta = string.Empty;
            NFeStatusServico = string.Empty;
            NFeRecepcaoEvento = string.Empty;
            NFeConsultaNFeDest = string.Empty;
            NFeDownload = string.Empty;
            NFeManifDest = string.Empty;
            NFeConsultaQrCode = string.Empty;
        }
    }
}
