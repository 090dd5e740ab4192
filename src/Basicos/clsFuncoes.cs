/*
 * Static helpers for cleaning strings, reading XML tags, trimming file names, SHA-1 hashing,
 * Windows-1252 character codes, enum descriptions and platform detection. Asc and Chr map between
 * characters and single bytes of code page 1252, and ExtensionMethods.ToHexadecimal builds on Asc.
 * GetDescription looks for EnumDescriptionAttribute first, then hands over to
 * GetEnumItemDescription for DescriptionAttribute, which falls back to the member name. The
 * methods keep no state, so they can be called in any order.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.IO;
using System.Security.Cryptography;
using ZalreRo.Objetos;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Reflection;

namespace ZalreRo.Basicos
{
    internal class clsFuncoes
    {
        /// <summary>
        /// Keeps digits, '.' and ',' in their original order and drops everything else. If a minus
        /// appeared anywhere, one '-' is put in front, so "R$ 1.234,5-" gives "-1.234,5". Null or
        /// empty input returns an empty string.
        /// </summary>
        public static System.Object OnlyNumbers(System.Object text)
        {
            Boolean Negativo = false;
            if (text == null || text.ToString().Length == 0)
            {
                return "";
            }

            String strText = "";
            foreach (Char c in text.ToString().ToCharArray())
            {
                if (!c.Equals('.') && !c.Equals(',') && !Char.IsNumber(c))
                {
                    if (c.Equals('-'))
                    {
                        Negativo = true;
                    }
                }
                else
                {
                    strText += c.ToString();
                }
            }

            if (Negativo)
            {
                strText = "-" + strText;
            }

            return strText;
        }

        public static MemoryStream StringXmlToStream(string strXml)
        {
            // The text is encoded as UTF-8 bytes with no byte order mark, and the stream wraps
            // that array starting at position 0.
            System.Text.UTF8Encoding utf8 = new System.Text.UTF8Encoding();
            Byte[] bteArray = utf8.GetBytes(strXml);

            MemoryStream msRetorno = new MemoryStream(bteArray);
            msRetorno.Seek(0, SeekOrigin.Begin);

            return msRetorno;
        }

        /// <summary>
        /// Returns the inner text of the first descendant with the given tag name, or an empty
        /// string when there is none. With RetornaPontoVirgula, each ';' in the text becomes a
        /// space and one ';' is appended, so "a;b" gives "a b;". A missing tag still gives "" with
        /// no separator.
        /// </summary>
        public static string LerTag(XmlElement Elemento, string NomeTag, bool RetornaPontoVirgula)
        {
            string strRetorno = string.Empty;

            if (Elemento.GetElementsByTagName(NomeTag).Count != 0)
            {
                if (RetornaPontoVirgula == true)
                {
                    strRetorno = Elemento.GetElementsByTagName(NomeTag)[0].InnerText.Replace(";", " ");
                    strRetorno += ";";
                }
                else
                {
                    strRetorno = Elemento.GetElementsByTagName(NomeTag)[0].InnerText;
                }
            }

            return strRetorno;
        }

        public static string ExtrairNomeArq(string arquivo, string finalArq)
        {
            // Takes the file name without its folder and cuts finalArq's length off the end
            // without checking the suffix. For example, "C:\x\123-nfe.xml" with "-nfe.xml" gives
            // "123". A suffix longer than the name makes Substring throw.
            FileInfo f = new FileInfo(arquivo);
            string strNomeArq = f.Name;
            strNomeArq = strNomeArq.Substring(0, strNomeArq.Length - finalArq.Length);

            return strNomeArq;
        }

        public static string GenerateHasg(string strAssinatura)
        {
            // Hashes the ASCII bytes of the text with SHA-1 and returns the 20-byte digest as 40
            // lowercase hex characters. Non-ASCII characters are encoded as '?' before hashing.
            SHA1 sha = SHA1.Create();
            System.Text.ASCIIEncoding ae = new System.Text.ASCIIEncoding();
            byte[] bteHash = ae.GetBytes(strAssinatura);
            bteHash = sha.ComputeHash(bteHash);
            System.Text.StringBuilder sbString = new System.Text.StringBuilder();

            foreach (byte b in bteHash)
            {
                sbString.Append(b.ToString("x2"));
            }

            return sbString.ToString();
        }

        public static Int32 Asc(string strLetra)
        {
            // Convert.ToChar needs a string of exactly one character. The method returns that
            // character's code-page 1252 byte, so "é" gives 233.
            char[] letra = new char[] { Convert.ToChar(strLetra) };
            byte[] codigo = Encoding.GetEncoding(1252).GetBytes(letra);
            return codigo[0];
        }

        public static Char Chr(int intCodigo)
        {
            // The cast keeps only the low 8 bits of intCodigo, so 321 acts like 65 and yields 'A'.
            byte[] codigo = new byte[] { (byte)intCodigo };
            return Convert.ToChar(Encoding.GetEncoding(1252).GetString(codigo));
        }

        public static string GetDescription(Enum value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            // The member name locates the enum field, and its EnumDescriptionAttribute, if
            // present, supplies the text.
            string description = value.ToString();
            FieldInfo fieldInfo = value.GetType().GetField(description);
            EnumDescriptionAttribute[] attributes = (EnumDescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(EnumDescriptionAttribute), false);
            if (attributes != null && attributes.Length > 0)
            {
                description = attributes[0].Description;
            }
            else
            {
                // Without EnumDescriptionAttribute the lookup passes to DescriptionAttribute, and
                // then to the member name.
                return GetEnumItemDescription(value);
            }
            return description;
        }

        /// <summary>
        /// For a static method, Synchronized locks on the type, so concurrent calls to this method
        /// run one at a time.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static string GetEnumItemDescription(Enum value)
        {
            FieldInfo fi = value.GetType().GetField(value.ToString());
            DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (attributes.Length > 0) return attributes[0].Description;
            else return value.ToString();
        }

        public static string LimpaNumeros(string strText)
        {
            Int32 I;
            string strLetra;
            string strRetorno = "";
            // Keeps only characters that parse as a double on their own, which includes the ASCII
            // digits. Letters and a lone '-' fail, so "A1-2" gives "12".
            for (I = 0; I <= strText.Length - 1; I++)
            {
                strLetra = strText.Substring(I, 1);
                if ((strLetra.IsNumeric()))
                {
                    strRetorno = strRetorno + strLetra;
                }
            }
            return strRetorno;
        }

        public static enumPlataformaSO getSO()
        {
            OperatingSystem os = Environment.OSVersion;

            // Only PlatformID values are compared: Unix maps to Linux, MacOSX to MacOS, and every
            // other value, including the Win32 ones, maps to Windows.
            if (os.Platform == PlatformID.Unix)
            {
                return enumPlataformaSO.Linux;
            }
            else if (os.Platform == PlatformID.MacOSX)
            {
                return enumPlataformaSO.MacOS;
            }
            else
            {
                return enumPlataformaSO.Windows;
            }
        }
    }
}
