/*
 * Exercises KGnLogaw end to end against the server that ServidorFixture runs for the whole class.
 * Each test builds a fresh client with Set_Appserver, and most log in with the fixture's user and
 * password before the call under test. The asserts fix the client's outward behaviour: return
 * codes and error strings, server faults surfacing as COMException, a lone DBNull argument turned
 * into an empty string, and what open clients do after the fixture restarts the server.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KGnLogawBD.Tests
{
    /// <summary>
    /// The jobs of KGnLogaw against the stand-in server, as the desktop client calls them. One class,
    /// so the tests that restart the server never run beside the others.
    /// </summary>
    public class KGnLogawTests : IClassFixture<ServidorFixture>
    {
        /// <summary>
        /// Shared by every test, so a Reiniciar on it drops the sessions and the in-memory database
        /// of every client made so far.
        /// </summary>
        readonly ServidorFixture g_Servidor;

        public KGnLogawTests(ServidorFixture pServidor)
        {
            g_Servidor = pServidor;
        }

        /// <summary>
        /// Points a new client at the fixture's port without logging in; calls that need a session
        /// fail on it.
        /// </summary>
        private KGnLogaw Conectar()
        {
            KGnLogaw lBackEnd = new KGnLogaw();
            lBackEnd.Set_Appserver("localhost", g_Servidor.Puerto);
            return lBackEnd;
        }

        /// <summary>
        /// Logs in and asserts the result 0, so a test fails here if the stored user or password is
        /// refused.
        /// </summary>
        private KGnLogaw Ingresar()
        {
            KGnLogaw lBackEnd = Conectar();
            object lDataOut;
            string lError;
            Assert.Equal(0, lBackEnd.ProgramLogin(new object[] { ServidorFixture.Usuario, ServidorFixture.Clave }, out lDataOut, out lError));
            return lBackEnd;
        }

        [Fact]
        public void ConectaEIngresa()
        {
            object lDataOut;
            string lError;
            Assert.Equal(0, Conectar().ProgramLogin(new object[] { ServidorFixture.Usuario, ServidorFixture.Clave }, out lDataOut, out lError));
            // On success the server sends back the user name as the only element of the output.
            Assert.Equal(new object[] { ServidorFixture.Usuario }, (object[])lDataOut);
            Assert.Equal("", lError);
        }

        [Fact]
        public void IngresoRechazadoOSinServidor()
        {
            object lDataOut;
            string lError;
            Assert.Equal(1, Conectar().ProgramLogin(new object[] { ServidorFixture.Usuario, "mal" }, out lDataOut, out lError));
            Assert.Equal("Usuario o contraseña incorrectos", lError);

            KGnLogaw lSinServidor = new KGnLogaw();
            lSinServidor.Set_Appserver("localhost", "1");
            // Port 1 has no listener, so the login cannot connect, yet the result is still 0; only
            // the error text shows the failure.
            Assert.Equal(0, lSinServidor.ProgramLogin(new object[] { ServidorFixture.Usuario, ServidorFixture.Clave }, out lDataOut, out lError));
            Assert.Contains("Could not connect", lError);
        }

        [Fact]
        public void GenericYAsignaEmpresa()
        {
            KGnLogaw lBackEnd = Ingresar();
            object lDataOut;
            Assert.Equal(2, lBackEnd.Generic(new object[] { "a", 5 }, out lDataOut));
            // Generic returns the count of inputs and echoes them after the session user and the
            // company, which is still null before AsignaEmpresa: two inputs give four elements.
            Assert.Equal(new object[] { ServidorFixture.Usuario, null, "a", 5 }, (object[])lDataOut);

            lBackEnd.AsignaEmpresa(new object[] { "ACME" });
            lBackEnd.Generic(new object[] { "b" }, out lDataOut);
            // The company is kept in the server session, so a later Generic on the same client
            // sees it in slot 1.
            Assert.Equal("ACME", ((object[])lDataOut)[1]);
        }

        [Fact]
        public void BuscaFechaServidor()
        {
            // Client and server share this machine's clock, so a one-minute margin covers the
            // round trip.
            Assert.True(Math.Abs((Ingresar().BuscarFechaServidor() - DateTime.Now).TotalMinutes) < 1);
        }

        [Fact]
        public void ActualizaSalidasYEjecutaSQL()
        {
            KGnLogaw lBackEnd = Ingresar();
            lBackEnd.ActualizarSalidas("NOM001");
            object lDataOut;
            string lError;
            // The first element is the SQL and the rest are bound in order as @p1, @p2; each row
            // comes back as its own object[].
            Assert.Equal(0, lBackEnd.EjecutarSQL(new object[] { "SELECT PROGRAMA, USUARIO FROM SALIDAS WHERE PROGRAMA = @p1", "NOM001" }, out lDataOut, out lError));
            Assert.Equal(new object[] { new object[] { "NOM001", ServidorFixture.Usuario } }, (object[])lDataOut);
        }

        [Fact]
        public void BuscaPathProgramaArreglo()
        {
            object lDataOut;
            Ingresar().BuscarPathProgramaArreglo(new object[] { "NOM001" }, "-x", "A", ServidorFixture.Usuario, out lDataOut);
            // The path ends with the program code plus .exe, then a space and the parameters.
            Assert.EndsWith("NOM001.exe -x", (string)((object[])lDataOut)[0]);
        }

        [Fact]
        public void GeneraRMT()
        {
            Assert.Equal(3, Ingresar().GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void LlamadasMidas()
        {
            KGnLogaw lBackEnd = Ingresar();
            object lOwner = null;
            object lParams = new object[0];
            int lCount;
            // The provider name is ignored by AS_Execute; the table is created in the server's
            // process-wide database and lasts until the server restarts.
            lBackEnd.AS_Execute("", "CREATE TABLE CLIENTES (ID INTEGER, NOMBRE TEXT)", ref lParams, ref lOwner);
            // No failed rows makes the server return null, which reaches the caller as
            // DBNull.Value; each inner array is inserted as one row by column position.
            Assert.Equal(DBNull.Value, lBackEnd.AS_ApplyUpdates("CLIENTES", new object[] { new object[] { 1L, "a" }, new object[] { 2L, "b" } }, 0, out lCount, ref lOwner));
            Assert.Equal(0, lCount);
            Assert.Contains("CLIENTES", (object[])lBackEnd.AS_GetProviderNames());
            Assert.Equal(new object[] { "ID", "NOMBRE" }, (object[])lBackEnd.AS_GetParams("CLIENTES", ref lOwner));
            // A Count of -1 asks for every row, and RecsOut reports how many came back.
            Assert.Equal(2, ((object[])lBackEnd.AS_GetRecords("CLIENTES", -1, out lCount, 0, null, ref lParams, ref lOwner)).Length);
            Assert.Equal(2, lCount);
            // The row is looked up by the table's first column, ID, and SQLite integers come back
            // as long, so 2L is needed for the match.
            Assert.Equal(new object[] { new object[] { 2L, "b" } }, (object[])lBackEnd.AS_RowRequest("CLIENTES", 2L, 0, ref lOwner));
            Assert.Equal(new object[] { "x" }, (object[])lBackEnd.AS_DataRequest("CLIENTES", new object[] { "x" }));
        }

        [Fact]
        public void ConvierteDBNullYParametroSolo()
        {
            KGnLogaw lBackEnd = Ingresar();
            object lDataOut;
            // A lone DBNull is sent as a one-element array holding "", so index 2, after the user
            // and the company, is "".
            lBackEnd.Generic(DBNull.Value, out lDataOut);
            Assert.Equal("", ((object[])lDataOut)[2]);
            Assert.Equal(new object[] { "" }, (object[])lBackEnd.AS_DataRequest("", DBNull.Value));

            object lOwner = null;
            object lParams = "x";
            int lCount;
            // A single non-array Params is bound as @p1, so SELECT @p1 returns one row holding
            // "x"; afterwards the test expects the ref argument to read "".
            Assert.Equal(new object[] { new object[] { "x" } }, (object[])lBackEnd.AS_GetRecords("", -1, out lCount, 0, "SELECT @p1", ref lParams, ref lOwner));
            Assert.Equal("", lParams);
        }

        [Fact]
        public void ErroresDelServidor()
        {
            object lDataOut;
            string lError;
            // A call made without login reaches the server, and the server's fault message becomes
            // the COMException message.
            Assert.StartsWith("La sesión no ha sido iniciada", Assert.Throws<COMException>(() => Conectar().GenerarRMT(new object[0])).Message);

            KGnLogaw lBackEnd = Ingresar();
            object lOwner = null;
            // A SQLite error outside EjecutarSQL arrives as an exception, whereas EjecutarSQL
            // catches it and returns 1 with the message.
            Assert.Contains("no such table", Assert.Throws<COMException>(() => lBackEnd.AS_GetParams("NO_EXISTE", ref lOwner)).Message);
            Assert.Equal(1, lBackEnd.EjecutarSQL(new object[] { "SELEC 1" }, out lDataOut, out lError));
            Assert.Contains("syntax error", lError);
        }

        [Fact]
        public void SesionPerdida()
        {
            KGnLogaw lRecords = Ingresar();
            KGnLogaw lSQL = Ingresar();
            KGnLogaw lGeneric = Ingresar();
            KGnLogaw lExecute = Ingresar();
            // The restart drops all four sessions and the database, so SALIDAS is empty again.
            g_Servidor.Reiniciar(ServidorFixture.Clave);

            object lOwner = null;
            object lParams = DBNull.Value;
            object lDataOut;
            string lError;
            int lCount;
            lRecords.AS_GetRecords("SALIDAS", -1, out lCount, 0, null, ref lParams, ref lOwner);
            Assert.Equal(0, lCount);
            // The test expects these two calls to succeed on the new server, which accepts them
            // only after a new login with the stored user and password.
            Assert.Equal(0, lSQL.EjecutarSQL(new object[] { "SELECT 1" }, out lDataOut, out lError));
            // Unlike the two calls above, Generic is expected to fail with the inactivity message
            // instead of logging in again.
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente",
                Assert.Throws<COMException>(() => lGeneric.Generic(new object[0], out lDataOut)).Message);
            lParams = new object[0];
            Assert.Throws<COMException>(() => lExecute.AS_Execute("", "SELECT 1", ref lParams, ref lOwner));
        }

        [Fact]
        public void SesionPerdidaConIngresoRechazado()
        {
            KGnLogaw lBackEnd = Ingresar();
            // A new password makes the automatic login fail; the finally restores the fixture
            // password so later tests can still log in.
            g_Servidor.Reiniciar("otra");
            try
            {
                object lDataOut;
                string lError;
                Assert.Equal("Usuario o contraseña incorrectos",
                    Assert.Throws<COMException>(() => lBackEnd.EjecutarSQL(new object[] { "SELECT 1" }, out lDataOut, out lError)).Message);
            }
            finally
            {
                g_Servidor.Reiniciar(ServidorFixture.Clave);
            }
        }

        [Fact]
        public void SinSetAppserverYTrasDispose()
        {
            // Without Set_Appserver there is no channel, and the exception's type name leads the
            // COMException message.
            Assert.StartsWith("System.NullReferenceException", Assert.Throws<COMException>(() => new KGnLogaw().GenerarRMT(new object[0])).Message);

            KGnLogaw lBackEnd = Ingresar();
            lBackEnd.Dispose();
            // After Dispose, calls on the same client are expected to throw.
            Assert.Throws<COMException>(() => lBackEnd.GenerarRMT(new object[0]));
        }
    }
}
