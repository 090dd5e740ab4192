/*
 * Writes a response XML file. Its name is taken from the source data file by swapping the sending
 * suffix for a response suffix.
 */
using System.IO;
using System.Text;

namespace ZalreRo.Basicos
{
    class clsGerarXmlRet
    {
        public string DirXMLDadosMsg { get; set; }

        public void XmlRetorno(string finalArqEnvio, string finalArqRetorno, string conteudoXMLRetorno)
        {
            // The output folder defaults to the folder holding DirXMLDadosMsg, which must be set
            // before either overload is called.
            XmlRetorno(finalArqEnvio, finalArqRetorno, conteudoXMLRetorno, Path.GetDirectoryName(DirXMLDadosMsg));
        }


        public void XmlRetorno(string finalArqEnvio, string finalArqRetorno, string conteudoXMLRetorno, string pastaGravar)
        {
            try
            {
                // For example, "C:\in\123-ped.xml" with suffixes "-ped.xml" and "-ret.xml" writes
                // "123-ret.xml" into pastaGravar as UTF-8, replacing any existing file.
                string dirArq = Path.Combine(pastaGravar, clsFuncoes.ExtrairNomeArq(DirXMLDadosMsg, finalArqEnvio) + finalArqRetorno);
                File.WriteAllText(dirArq, conteudoXMLRetorno, Encoding.UTF8);
            }
            finally
            {
            }
        }
    }
}
