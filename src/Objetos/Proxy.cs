/*
 * Proxy settings read through clsObjetos.ConfigProxy; the text fields start empty, Porta at 0 and
 * automatic detection off.
 */
namespace ZalreRo.Objetos
{
    public class Proxy
    {
        public string Servidor { get; set; }
        public string Usuario { get; set; }
        public string Senha { get; set; }
        public int Porta { get; set; }
        public bool DetectarAutomaticamente { get; set; }

        public Proxy()
        {
            Servidor = string.Empty;
            Usuario = string.Empty;
            Senha = string.Empty;
        }
    }
}
