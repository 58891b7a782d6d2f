using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace KGnLogawBD.Tests
{
    /// <summary>
    /// Runs the stand-in application server with mono on a free port of localhost, and can stop
    /// and start it again on the same port to lose every session.
    /// </summary>
    public class ServidorFixture : IDisposable
    {
        public const string Usuario = "ana";
        public const string Clave = "secreto";
        public readonly string Puerto;
        Process g_Servidor;

        public ServidorFixture()
        {
            TcpListener lListener = new TcpListener(IPAddress.Loopback, 0);
            lListener.Start();
            Puerto = ((IPEndPoint)lListener.LocalEndpoint).Port.ToString();
            lListener.Stop();
            Iniciar(Clave);
        }

        /// <summary>
        /// Starts the server with the test user and the given password and waits for its ready line.
        /// </summary>
        public void Iniciar(string pStClave)
        {
            string lExe = Path.Combine(AppContext.BaseDirectory, "../../../../stubs/AppServer/bin/Debug/net48/AppServer.exe");
            ProcessStartInfo lInfo = new ProcessStartInfo("mono", new[] { lExe, Puerto, Usuario, pStClave });
            lInfo.RedirectStandardOutput = true;
            g_Servidor = Process.Start(lInfo);
            if (g_Servidor.StandardOutput.ReadLine() == null)
            {
                throw new InvalidOperationException("AppServer no inició");
            }
        }

        public void Reiniciar(string pStClave)
        {
            Dispose();
            Iniciar(pStClave);
        }

        public void Dispose()
        {
            g_Servidor.Kill();
            g_Servidor.WaitForExit();
        }
    }
}
