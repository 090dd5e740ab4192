/*
 * Loads an A1 signing certificate and uses it to add enveloped XML signatures to a file.
 * GetCertificado stores the loaded certificate in x509Cert, and AssinarXML signs with whatever
 * that property holds. AssinarXML throws if the property is empty, so the certificate has to be
 * set first. Each signature is computed over the element carrying the Id and appended to its
 * parent, and the file is saved in place.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace ZalreRo.Basicos
{
    internal class clsCertificado
    {
        /// <summary>
        /// Holds the last certificate loaded or assigned. AssinarXML signs with its private key.
        /// </summary>
        public X509Certificate2 x509Cert { get; set; }

        /// <summary>
        /// O certificado A1 vem do arquivo (bytes do .pfx e senha) ou, sem arquivo, do repositório
        /// do usuário pelo número de série.
        /// </summary>
        public X509Certificate2 GetCertificado(string strSerial, byte[] bteArquivo, string strSenha)
        {
            try
            {
                // Non-empty file bytes take precedence over the store lookup; in that case
                // strSerial is ignored.
                if (bteArquivo != null && bteArquivo.Length > 0)
                {
                    // The Exportable flag marks the imported private key as exportable.
                    x509Cert = new X509Certificate2(bteArquivo, strSenha, X509KeyStorageFlags.Exportable);
                    return x509Cert;
                }

                X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                // OpenExistingOnly makes Open throw when the store does not exist, instead of
                // creating it.
                store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                // Passing false for validOnly means expired or untrusted certificates still match.
                // A null serial is searched as an empty string.
                X509Certificate2Collection colecao = store.Certificates.Find(X509FindType.FindBySerialNumber, strSerial ?? string.Empty, false);
                store.Close();

                // With several matches, the first one in the collection is used.
                if (colecao.Count == 0)
                    throw new Exception("Certificado digital de série " + strSerial + " não encontrado.");

                x509Cert = colecao[0];
                return x509Cert;
            }
            catch (Exception)
            {
                // The exception is rethrown unchanged, so callers see the original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Assina (XMLDSig envelopado, RSA-SHA1 e SHA1, C14N) cada TagAtributoId dentro de
        /// TagAssinatura, e grava o arquivo sem reindentar.
        /// </summary>
        public void AssinarXML(string strArqXML, clsSchemaXML objSchema)
        {
            // An empty TagAssinatura means the schema needs no signature, and the file is left as
            // it is.
            if (string.IsNullOrEmpty(objSchema.InfSchemas.TagAssinatura))
                return;

            if (x509Cert == null)
                throw new Exception("Certificado digital não definido.");

            XmlDocument doc = new XmlDocument();
            // Whitespace is preserved so the saved file keeps the exact text the digest was
            // computed over. Reformatting it would invalidate the signature.
            doc.PreserveWhitespace = true;
            doc.Load(strArqXML);

            foreach (XmlElement elementoPai in doc.GetElementsByTagName(objSchema.InfSchemas.TagAssinatura))
            {
                // Only the first descendant with the Id tag is signed in each parent. Its Id
                // attribute becomes the reference URI below.
                XmlElement elementoAssinar = (XmlElement)elementoPai.GetElementsByTagName(objSchema.InfSchemas.TagAtributoId)[0];
                if (elementoAssinar == null)
                    throw new Exception("A tag " + objSchema.InfSchemas.TagAtributoId + " não foi encontrada no XML.");

                SignedXml signedXml = new SignedXml(doc);
                signedXml.SigningKey = x509Cert.PrivateKey;
                signedXml.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA1Url;
                signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigC14NTransformUrl;

                Reference reference = new Reference("#" + elementoAssinar.GetAttribute("Id"));
                reference.DigestMethod = SignedXml.XmlDsigSHA1Url;
                // The enveloped-signature transform leaves the Signature element out of the
                // digest. This is required because the signature is appended inside the same
                // parent.
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                reference.AddTransform(new XmlDsigC14NTransform());
                signedXml.AddReference(reference);

                KeyInfo keyInfo = new KeyInfo();
                keyInfo.AddClause(new KeyInfoX509Data(x509Cert));
                signedXml.KeyInfo = keyInfo;

                signedXml.ComputeSignature();
                // The Signature element goes in as the parent's last child, after the signed
                // element.
                elementoPai.AppendChild(doc.ImportNode(signedXml.GetXml(), true));
            }

            doc.Save(strArqXML);
        }
    }
}
