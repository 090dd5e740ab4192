// Stand-in (stub) for the SEFAZ web services and the Painel: starts Servidor on
// http://localhost:5080/ (or the port given as the first argument) until the process is stopped.
using System;
using System.Threading;

namespace SefazStub
{
    class Program
    {
        static void Main(string[] args)
        {
            int porta = args.Length > 0 ? int.Parse(args[0]) : 5080;
            Servidor servidor = new Servidor();
            servidor.Iniciar(porta);
            Console.WriteLine("SefazStub ouvindo em http://localhost:" + porta + "/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
