/*
 * Signs an XML file with the certificate held in clsObjetos and checks it against an XSD chosen by
 * TipoSchema and a version. The outcome is reported through CodigoRetorno and RetornoString.
 * ValidarAssinarXML signs first, runs the QR code link step when it applies, then calls the
 * private Validar and turns any nonzero code into an exception. ValidarArqXML only validates and
 * returns the report as text. Validar collects errors in the strErro field through the reader's
 * validation callback, so one instance should not validate two files at once. ValidaEvento checks
 * that a batch of events shares one event type and suitable emission types.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using ZalreRo.Objetos;
using ZalreRo.ClassesNFe;

namespace ZalreRo.Basicos
{
    class clsValidarXML
    {
        public int CodigoRetorno { get; private set; }
        public string RetornoString { get; private set; }
        private string strErro;

        public Objetos.enumSchema TipoSchema { get; set; }
        public string UrlQRCode { get; private set; }

        /// <summary>
        /// TipoSchema must be set before this call, because the schema info is built from it
        /// together with strVersao. Failures are rethrown as a plain Exception that carries only
        /// the inner message.
        /// </summary>
        public void ValidarAssinarXML(string strDirXML, string strVersao)
        {
            bool blnAssinar = false;

            clsCertificado objCert = new clsCertificado();
            clsSchemaXML objSchema = new clsSchemaXML(TipoSchema, strVersao);
            try
            {
                objCert.x509Cert = clsObjetos.x509Cert;

                objCert.AssinarXML(strDirXML, objSchema);

                blnAssinar = true;
            }
            catch (Exception ex)
            {
                throw new Exception("Ocorreu um erro ao assinar o XML: " + ex.Message);
            }

            if (blnAssinar)
            {
                try
                {
                    // The link step runs after signing and before validation, only for the NFENFe
                    // schema and only when the QR code helper says the file qualifies. Otherwise
                    // UrlQRCode is left unchanged.
                    if (TipoSchema == enumSchema.NFENFe)
                    {
                        clsQRCode qrCode = new clsQRCode(strDirXML);
                        if (qrCode.NotaNFCe())
                        {
                            qrCode.GerarLinkConsulta();
                            qrCode.AddLinkQRCode();

                            UrlQRCode = qrCode.ParametrosLinkConsulta;
                        }                        
                    }

                    Validar(strDirXML, objSchema);

                    if (CodigoRetorno != 0)
                    {
                        throw new Exception("Ocorreu um erro ao validar o XML: " + RetornoString);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from the QR step and from the nonzero-code check both end up here
                    // and are rethrown with this prefix added to their message.
                    throw new Exception("Ocorreu um erro ao validar o XML: " + ex.Message);
                }
            }
            else
            {
                throw new Exception("Não foi possivel assinar o XML.");
            }
        }

        /// <summary>
        /// Sets CodigoRetorno to 0 for success, 1 for schema or parse errors, 2 when the XML file
        /// is missing, and 3 when a named XSD is missing. An existing XML with an empty schema path
        /// leaves code 0 and an empty message.
        /// </summary>
        private void Validar(string strDirXML, clsSchemaXML objSchema)
        {
            bool blnArqXMLExiste = File.Exists(strDirXML);
            bool blnArqXSDExiste = File.Exists(objSchema.InfSchemas.ArquivoSchema);
            bool blnInformouArq = !string.IsNullOrEmpty(objSchema.InfSchemas.ArquivoSchema);

            CodigoRetorno = 0;
            RetornoString = "";

            if (blnArqXMLExiste & blnArqXSDExiste)
            {
                XmlReader objXmlReader = null;
                try
                {
                    XmlReaderSettings objSettings = new XmlReaderSettings();
                    objSettings.ValidationType = ValidationType.Schema;

                    XmlSchemaSet objSchemaSet = new XmlSchemaSet();
                    objSettings.Schemas = objSchemaSet;

                    XmlUrlResolver objXmlUrlResolver = new System.Xml.XmlUrlResolver();
                    // The resolver sends the process's default credentials when it fetches schemas
                    // or included files by URL.
                    objXmlUrlResolver.Credentials = System.Net.CredentialCache.DefaultCredentials;
                    objSettings.XmlResolver = objXmlUrlResolver;

                    // The schema is registered under its own target namespace, or under the NFe
                    // namespace constant when that is empty.
                    if (objSchema.InfSchemas.TargetNameSpace != String.Empty)
                        objSchemaSet.Add(objSchema.InfSchemas.TargetNameSpace, objSchema.InfSchemas.ArquivoSchema);
                    else
                        objSchemaSet.Add(clsConstants.consNameSpaceNFe, objSchema.InfSchemas.ArquivoSchema);

                    //define qual é o método que fará a validação (callback)
                    objSettings.ValidationEventHandler += new ValidationEventHandler(reader_ValidationEventHandler);

                    //Instancia com as configurações definidas
                    objXmlReader = XmlReader.Create(strDirXML, objSettings);

                    // Reset before reading because the callback appends to it.
                    strErro = "";
                    // Reading to the end is what drives validation. The callback appends each
                    // schema problem, while an XML parse error stops the read and replaces
                    // whatever was gathered with its own message.
                    try
                    {
                        while (objXmlReader.Read()) ;
                    }
                    catch (Exception e1)
                    {
                        strErro = e1.Message;
                    }
                    objXmlReader.Close();
                }
                catch (Exception e)
                {
                    if (objXmlReader != null)
                        objXmlReader.Close();
                    // Errors while setting up the reader, such as an XSD that cannot be loaded,
                    // are reported the same way with code 1.
                    strErro = e.Message + "\r\n";
                }

                CodigoRetorno = 0;
                RetornoString = "";

                // For example, one schema error gives code 1 and a report framed by the start and
                // end lines, naming both files and the line and column of each error.
                if (strErro != "")
                {
                    CodigoRetorno = 1;
                    RetornoString = "Início da validação...\r\n\r\n";
                    RetornoString = RetornoString + "Arquivo XML: " + strDirXML + "\r\n";
                    RetornoString = RetornoString + "Arquivo SCHEMA: " + objSchema.InfSchemas.ArquivoSchema + "\r\n\r\n";
                    RetornoString = RetornoString + strErro;
                    RetornoString = RetornoString + "\r\n...Final da validação";
                }
            }
            else
            {
                if (!blnArqXMLExiste)
                {
                    CodigoRetorno = 2;
                    RetornoString = "Arquivo XML não foi encontrato";
                }
                else if (!blnArqXSDExiste & blnInformouArq)
                {
                    CodigoRetorno = 3;
                    RetornoString = "Arquivo XSD (schema) não foi encontrado em " + objSchema.InfSchemas.ArquivoSchema;
                }
            }
        }

        private void reader_ValidationEventHandler(object sender, ValidationEventArgs e)
        {
            // Appends one line per reported problem, such as "Linha: 12 Coluna: 5 Erro: ...".
            strErro = strErro + "Linha: " + e.Exception.LineNumber + " Coluna: " + e.Exception.LinePosition + " Erro: " + e.Exception.Message + "\r\n";
        }

        /// <summary>
        /// Returns an empty string when the file is valid or when Validar had nothing to check.
        /// Otherwise it returns the report after an inconsistency header. Unlike ValidarAssinarXML,
        /// it neither signs nor throws on a nonzero code.
        /// </summary>
        public string ValidarArqXML(string strDirXML, string strVersao)
        {
            clsSchemaXML objSchema = new clsSchemaXML(TipoSchema, strVersao);

            string strRetorno = "";

            CodigoRetorno = 0;
            RetornoString = "";
            try
            {
                Validar(strDirXML, objSchema);

                if (CodigoRetorno != 0)
                {
                    strRetorno = "XML INCONSISTENTE!\r\n\r\n" + RetornoString;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Ocorreu um erro ao validar o XML: " + ex.Message);
            }

            return strRetorno;
        }

        /// <summary>
        /// Every event must have the first event's type, and the first mismatch throws at once. The
        /// character at index 34 of each access key is read as the emission type. For
        /// cancellations, all keys must share the first key's value, and for EPEC each must equal
        /// teEPECeDPEC. These messages are gathered and thrown together at the end, and other event
        /// types skip the key check.
        /// </summary>
        public void ValidaEvento(DadosenvEvento dadosEnvEvento)
        {
          String vErro = "";
          string tpEmis = dadosEnvEvento.eventos[0].chNFe.Substring(34, 1);
          enumTpEventos tpEvento = dadosEnvEvento.eventos[0].tpEvento;
          foreach (Evento eventoItem in dadosEnvEvento.eventos)
          {
            if (!tpEvento.Equals(eventoItem.tpEvento))
              throw new Exception("Não é possivel mesclar tipos de eventos dentro de um mesmo xml. O tipo de evento neste xml é " + tpEvento);
            switch (tpEvento)
            {
              case enumTpEventos.tpEvCancelamentoNFe:
                if (!tpEmis.Equals(eventoItem.chNFe.Substring(34, 1)))
                  vErro += "Não é possivel mesclar chaves com tipo de emissão dentro de um mesmo xml/txt de eventos.\r\n";
                break;
              case enumTpEventos.tpEvEPEC:
                // Convert.ToInt32 throws if that character is not a digit.
                int tpEmisEvt = Convert.ToInt32(eventoItem.chNFe.Substring(34, 1));
                // The message gives the expected and the found emission type, each with its number
                // and its text from GetDescription.
                if (tpEmisEvt != (int)Objetos.enumTipoEmissao.teEPECeDPEC)
                  vErro += String.Format("Tipo de emissão no XML deve ser \"{0}\" (tpEmis={1}), mas está informado \"{2}\" (tpEmis={3}).\r\n", Basicos.clsFuncoes.GetDescription(Objetos.enumTipoEmissao.teEPECeDPEC), (int)Objetos.enumTipoEmissao.teEPECeDPEC, Basicos.clsFuncoes.GetDescription((Objetos.enumTipoEmissao)tpEmisEvt), tpEmisEvt);
                break;
            }
          }
          if (vErro != "")
            throw new Exception(vErro);
        }
    }
}
