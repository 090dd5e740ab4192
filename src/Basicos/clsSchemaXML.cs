/*
 * Maps a message kind and a layout version to its XSD path under FolderNFe and to the element
 * names used for signing, and stores them in an InfSchema that the caller reads after
 * construction. The constructor does this in one pass: first the namespace, then the file stem and
 * tags for each kind, then the path built from them.
 */
using System.IO;
using ZalreRo.Objetos;

namespace ZalreRo.Basicos
{
    /// <summary>
    /// Schema de cada mensagem (pasta Schemas de FolderNFe) e o elemento que AssinarXML assina:
    /// TagAtributoId dentro de TagAssinatura. Sem TagAssinatura a mensagem não é assinada.
    /// </summary>
    internal class clsSchemaXML
    {
        /// <summary>
        /// Only the constructor replaces this object, but InfSchema's properties keep public
        /// setters, so callers can still change the values.
        /// </summary>
        public InfSchema InfSchemas { get; private set; }

        public clsSchemaXML(enumSchema TipoSchema, string strVersao)
        {
            InfSchemas = new InfSchema();
            InfSchemas.TargetNameSpace = clsConstants.consNameSpaceNFe;

            // Stays empty for a kind that is not listed below, which gives a file name of just
            // "_v" plus the version.
            string strArquivo = string.Empty;
            switch (TipoSchema)
            {
                case enumSchema.NFENFe:
                    strArquivo = "nfe";
                    InfSchemas.TagAssinatura = "NFe";
                    InfSchemas.TagAtributoId = "infNFe";
                    break;
                case enumSchema.NFEenvEvento110111:
                    strArquivo = "envEventoCancNFe";
                    InfSchemas.TagAssinatura = "evento";
                    InfSchemas.TagAtributoId = "infEvento";
                    break;
                case enumSchema.NFEconsStatServ:
                    strArquivo = "consStatServ";
                    break;
                case enumSchema.NFEinutNFe:
                    strArquivo = "inutNFe";
                    InfSchemas.TagAssinatura = "inutNFe";
                    InfSchemas.TagAtributoId = "infInut";
                    break;
                case enumSchema.NFEconsSitNFe:
                    strArquivo = "consSitNFe";
                    break;
            }

            // Example: NFEenvEvento110111 with "1.00" gives
            // FolderNFe\Schemas\envEventoCancNFe_v1.00.xsd, and Path.Combine adds the separators.
            InfSchemas.ArquivoSchema = Path.Combine(clsObjetos.FolderNFe, "Schemas", strArquivo + "_v" + strVersao + ".xsd");
        }
    }

    internal class InfSchema
    {
        public string ArquivoSchema { get; set; }
        public string TargetNameSpace { get; set; }
        public string TagAssinatura { get; set; }
        public string TagAtributoId { get; set; }

        /// <summary>
        /// Every string starts empty rather than null, so a kind with no tags set reads
        /// TagAssinatura and TagAtributoId as empty.
        /// </summary>
        public InfSchema()
        {
            ArquivoSchema = string.Empty;
            TargetNameSpace = string.Empty;
            TagAssinatura = string.Empty;
            TagAtributoId = string.Empty;
        }
    }
}
