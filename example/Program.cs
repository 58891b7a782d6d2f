/*
 * Runs the client's login flow by hand against the application server named on the command line.
 * Set_Appserver must come before ProgramLogin. Only after a successful login does it pick the
 * company, print the server's date, run one SQL statement and print each row, then list the
 * provider names.
 */
using System;
using KGnLogawBD;

namespace Example
{
    /// <summary>
    /// Does the COM host's part: creates KGnLogaw directly, as there is no COM here.
    /// Arguments: host port user password company sql.
    /// </summary>
    class Program
    {
        static void Main(string[] pArgs)
        {
            KGnLogaw lBackEnd = new KGnLogaw();
            lBackEnd.Set_Appserver(pArgs[0], pArgs[1]);
            object lDataOut;
            string lError;
            int lResult = lBackEnd.ProgramLogin(new object[] { pArgs[2], pArgs[3] }, out lDataOut, out lError);
            Console.WriteLine("ProgramLogin: " + lResult + " " + lError);
            // A failed connection also returns 0, with the connection message in lError, so
            // success needs both a result other than 1 and an empty error; 1 means the user or
            // password was refused.
            if (lResult != 1 && lError == "")
            {
                lBackEnd.AsignaEmpresa(new object[] { pArgs[4] });
                Console.WriteLine("BuscarFechaServidor: " + lBackEnd.BuscarFechaServidor());
                lResult = lBackEnd.EjecutarSQL(new object[] { pArgs[5] }, out lDataOut, out lError);
                Console.WriteLine("EjecutarSQL: " + lResult + " " + lError);
                foreach (object[] lRow in (object[])lDataOut)
                {
                    Console.WriteLine("  " + string.Join(" | ", lRow));
                }
                Console.WriteLine("AS_GetProviderNames: " + string.Join(", ", (object[])lBackEnd.AS_GetProviderNames()));
            }
            lBackEnd.Dispose();
        }
    }
}
