// Stand-in for the application server: answers each operation of IKGnLogawWCF from what it is
// sent and from one in-memory SQLite database for the whole process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using KGnLogawBD.ServiceReference;
using Mono.Data.Sqlite;

namespace AppServer
{
    /// <summary>
    /// One instance per session, that is per client channel: the logged-in user and the company
    /// belong to it.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class AppServerService : IKGnLogawWCF
    {
        /// <summary>
        /// The only user and password accepted, from the command line.
        /// </summary>
        public static string g_User;
        public static string g_Password;

        /// <summary>
        /// One in-memory database for the whole process.
        /// </summary>
        public static SqliteConnection g_Db;

        string g_SessionUser;
        object g_Company;

        /// <summary>
        /// Runs pStSql with pArrParams bound as @p1, @p2… and returns at most pInMax rows (all of
        /// them when pInMax is below 0), each an object[] with DBNull sent as null.
        /// </summary>
        public static object[] Consultar(string pStSql, object[] pArrParams, int pInMax)
        {
            lock (g_Db)
            {
                using (SqliteCommand lCommand = new SqliteCommand(pStSql, g_Db))
                {
                    for (int i = 0; pArrParams != null && i < pArrParams.Length; i++)
                    {
                        lCommand.Parameters.AddWithValue("@p" + (i + 1), pArrParams[i]);
                    }
                    List<object> lRows = new List<object>();
                    using (SqliteDataReader lReader = lCommand.ExecuteReader())
                    {
                        while ((pInMax < 0 || lRows.Count < pInMax) && lReader.Read())
                        {
                            object[] lRow = new object[lReader.FieldCount];
                            lReader.GetValues(lRow);
                            lRows.Add(lRow.Select(v => v is DBNull ? null : v).ToArray());
                        }
                    }
                    return lRows.ToArray();
                }
            }
        }

        private static string Identificador(string pStName)
        {
            return "\"" + pStName.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Column names of the provider's table; fails when there is no such table.
        /// </summary>
        private static object[] Columnas(string pStProvider)
        {
            lock (g_Db)
            {
                using (SqliteCommand lCommand = new SqliteCommand("SELECT * FROM " + Identificador(pStProvider) + " LIMIT 0", g_Db))
                using (SqliteDataReader lReader = lCommand.ExecuteReader())
                {
                    return Enumerable.Range(0, lReader.FieldCount).Select(i => (object)lReader.GetName(i)).ToArray();
                }
            }
        }

        private void ValidarSesion()
        {
            if (g_SessionUser == null)
            {
                throw new FaultException("La sesión no ha sido iniciada, por favor ingrese nuevamente");
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            if (pDataIN != null && pDataIN.Length >= 2 && pDataIN[0] as string == g_User && pDataIN[1] as string == g_Password)
            {
                g_SessionUser = g_User;
                pDataOUT = new object[] { g_User };
                pStError = "";
                return 0;
            }
            pDataOUT = new object[0];
            pStError = "Usuario o contraseña incorrectos";
            return 1;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            ValidarSesion();
            pDataOUT = new object[] { g_SessionUser, g_Company }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            ValidarSesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            ValidarSesion();
            Consultar("INSERT INTO SALIDAS VALUES (@p1, @p2, @p3)", new object[] { pStCodProg, g_SessionUser, DateTime.Now }, -1);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            ValidarSesion();
            pDataOUT = pArrPrograma.Select(c => (object)(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, c + ".exe")
                + (string.IsNullOrEmpty(pStParams) ? "" : " " + pStParams))).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            ValidarSesion();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            ValidarSesion();
            g_Company = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            ValidarSesion();
            try
            {
                pDataOUT = Consultar((string)pDataIN[0], pDataIN.Skip(1).ToArray(), -1);
                pStError = "";
                return 0;
            }
            catch (SqliteException e)
            {
                pDataOUT = new object[0];
                pStError = e.Message;
                return 1;
            }
        }

        public object AS_GetProviderNames()
        {
            ValidarSesion();
            return Consultar("SELECT name FROM sqlite_master WHERE type = 'table'", null, -1).Select(r => ((object[])r)[0]).ToArray();
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            ValidarSesion();
            return Columnas(ProviderName);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            ValidarSesion();
            object[] lRows = string.IsNullOrEmpty(CommandText)
                ? Consultar("SELECT * FROM " + Identificador(ProviderName), null, Count)
                : Consultar(CommandText, Params, Count);
            RecsOut = lRows.Length;
            return lRows;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            ValidarSesion();
            ErrorCount = 0;
            List<object> lErrors = new List<object>();
            foreach (object[] lRow in (object[])Delta)
            {
                try
                {
                    Consultar("INSERT INTO " + Identificador(ProviderName) + " VALUES ("
                        + string.Join(", ", lRow.Select((v, i) => "@p" + (i + 1))) + ")", lRow, -1);
                }
                catch (SqliteException e)
                {
                    lErrors.Add(e.Message);
                    if (++ErrorCount > MaxErrors && MaxErrors >= 0)
                    {
                        break;
                    }
                }
            }
            return ErrorCount == 0 ? null : lErrors.ToArray();
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            ValidarSesion();
            return Consultar("SELECT * FROM " + Identificador(ProviderName) + " WHERE "
                + Identificador((string)Columnas(ProviderName)[0]) + " = @p1", new object[] { Row }, -1);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            ValidarSesion();
            return Data;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            ValidarSesion();
            Consultar(CommandText, Params as object[] ?? new object[] { Params }, -1);
        }
    }
}
