/*
 * Exposes a WCF client to COM callers. Each public method casts the variant arguments to the
 * object arrays the contract expects, forwards the call through the channel in com, and turns
 * failures into COMException. Set_Appserver must run first because it creates the channel.
 * ProgramLogin should follow, because it keeps its input so InicializaServer can rebuild the
 * channel, log in again and repeat a failed call once. Faults returned by the service are never
 * retried.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using LE = KGnLogawBD.ServiceReference; //using de Connected Services
using KactusDiscovery;

namespace KGnLogawBD
{
    /// <summary>
    /// AutoDual publishes every public member, including Dispose and the AS_ methods, through a
    /// generated class interface. COM registration and clients find the class by the fixed Guid and
    /// ProgId, so changing them breaks existing clients.
    /// </summary>
    [ComVisible(true)]
    [Guid("42897A9D-AF80-4D40-B791-C7667DD920EF")]
    [ProgId("KGnLogawBD.KGnLogaw")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class KGnLogaw : IKGnLogaw, Midas.IAppServer, IDisposable
    {        
        /// <summary>
        /// Text appended after the exception type name when a transport failure or timeout is
        /// reported without retrying. It asks the user to sign in again after inactivity.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";                

        /// <summary>
        /// Null until Set_Appserver runs and replaced on every reconnect. A call made before then
        /// hits a null reference inside the try and comes out of the generic handler as a
        /// COMException.
        /// </summary>
        LE.IKGnLogawWCF com;        
        
        /// <summary>
        /// Takes no arguments so COM can create the object. No channel exists until Set_Appserver
        /// is called.
        /// </summary>
        public KGnLogaw()
        {
        }

        /// <summary>
        /// Latest input given to ProgramLogin, kept so InicializaServer can replay the same login
        /// on a new channel.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Written only when InicializaServer replays the login, and read only by its failure
        /// check.
        /// </summary>
        object g_data_out;
        string g_Txterror;

        /// <summary>
        /// Rebuilds the channel from the last endpoint values, then logs in again, because the
        /// contract requires a session and a new channel starts without one. A result of 1, or a
        /// transport failure (result 0 with the output 0), is treated as a failed login and raised
        /// to the caller with the error text. If called before any ProgramLogin, g_data_in is null
        /// and the cast inside ProgramLogin throws.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_Host, g_Port);

            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1 || g_data_out is int)
                throw new COMException(g_Txterror);
        }

        /// <summary>
        /// Endpoint values from the last Set_Appserver call, so a reconnect targets the same
        /// server.
        /// </summary>
        string g_Host;
        string g_Port;

        /// <summary>
        /// Saves the host (valueA) and the port (valueB) so InicializaServer can recreate the same
        /// channel later. The previous channel is aborted, as it may be broken, so that its
        /// connection is released.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            if (com != null)
            {
                ((ICommunicationObject)com).Abort();
            }
            g_Host = valueA;
            g_Port = valueB;
            // Only the wrapper's Channel is kept; the wrapper object itself is not stored.
            com = new ServiceWrapper<LE.IKGnLogawWCF>(valueA, valueB).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #region Appserver Emulation
        /// <summary>
        /// Transport failures and timeouts both lead to one reconnect and one repeat. The repeat
        /// runs outside the try, so a second failure bypasses the handlers below and reaches the
        /// caller with its own exception type. ErrorCount and OwnerData then come only from the
        /// repeated call.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try//intenta consumir el servicio del LE
            {            
                object lConjDatos = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // COM interop marshals DBNull.Value as a Null variant, whereas null would arrive
                // as Empty.
                return (lConjDatos == null) ? DBNull.Value : lConjDatos;
            }
            catch (FaultException e)
            {
                // FaultException derives from CommunicationException, so this handler must stay
                // first. Otherwise an error reported by the service would trigger a reconnect and
                // a second update.
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {                
                InicializaServer();
                object lConjDatos = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (lConjDatos == null) ? DBNull.Value : lConjDatos;
            }
            catch (TimeoutException e)
            {                
                InicializaServer();                
                object lConjDatos = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (lConjDatos == null) ? DBNull.Value : lConjDatos;
            }
            catch (Exception e)
            {         
                // Keeps the full exception type name, joined to the message with no separator.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Normalizes the COM arguments, forwards them, and, like AS_ApplyUpdates, retries once
        /// after a reconnect on transport failure or timeout. Params is reset to an empty string
        /// after every successful call, so values the service writes into lArrPar are not handed
        /// back to the caller.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }

            // A Null variant becomes an empty string, which the next line then wraps.
            if(Params is DBNull)
            {
                Params = "";
            }
            // The contract needs object[], so a single value is wrapped. For example DBNull
            // becomes { "" }, 5 becomes { 5 } and null becomes { null }, while an object[] passes
            // through unchanged.
            object[] lArrPar = (Params is object[]) ? (object[])Params : new object[] { Params };
            try
            {
                object lConjDatos = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lArrPar, ref OwnerData);
                Params = "";
                return lConjDatos;                
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {                
                // The retry reuses lArrPar as already changed by the failed call, if that call had
                // assigned it.
                InicializaServer();                
                object lConjDatos = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lArrPar, ref OwnerData);
                Params = "";
                return lConjDatos;                
            }
            catch (TimeoutException e)
            {                
                InicializaServer();
                object lConjDatos = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lArrPar, ref OwnerData);
                Params = "";
                return lConjDatos;                
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Retries after a reconnect only on transport failure. A timeout is reported with the
        /// inactivity text.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            // A Null variant becomes { "" } and null passes as a null array. Any other non-array
            // value throws InvalidCastException here, before the try, so it is not converted to
            // COMException.
            object[] lArrNues = (Data is DBNull == false) ? (object[])Data : new object[] { "" };
            try
            {
                return com.AS_DataRequest(ProviderName, lArrNues);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {                
                InicializaServer();
                return com.AS_DataRequest(ProviderName, lArrNues);
            }
            catch (TimeoutException e)
            {
                // No retry on timeout: the type name is followed directly by the inactivity
                // message.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Returns the service's result unchanged, with the same error handling as AS_DataRequest.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();                
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Same pattern. OwnerData is passed by reference, so on success it holds what the service
        /// sent back.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Same pattern. Row is forwarded without array conversion.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {            
                InicializaServer();
                return com.AS_RowRequest(ProviderName,Row,RequestType,ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// The only AS_ method with no reconnect: a transport failure is raised at once with just
        /// its message, and com is left as it is.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {                
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
 
        }
        #endregion

        /// <summary>
        /// Ejecuta el LOGIN del Sistema
        /// </summary>        
        /// <returns>Retorna el resultado de la ejecucion del Login</returns>        
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast, so InicializaServer replays the latest input even if
                // this attempt fails.
                g_data_in = p_data_in;
                // Any value other than an object[] or null throws InvalidCastException, which the
                // last handler converts.
                object[] lArrP = (object[])p_data_in;
                object[] lArrPOUT;
                int result = com.ProgramLogin(lArrP,  out lArrPOUT, out p_txtError);
                p_data_out = lArrPOUT;
                return result;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Transport failures are returned rather than thrown, so this method never
                // reconnects by itself. The exception message goes out through p_txtError.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                // Unlike the other methods, this handler drops the exception type name.
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
        }

        /// <summary>
        /// Ejecuta la logica del consumidor
        /// </summary>
        /// <param name="pDataIN">Arreglo de Entrada req. a LE</param>
        /// <param name="pDataOUT">Arreglo de Salida del LE</param>
        /// <returns>Numero de Resultado del Consumidor</returns>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            // A Null variant becomes { "" }. A non-array value throws here, outside the try, and
            // is not converted to COMException.
            object[] lArrP = pDataIN is DBNull ? new object[] { "" } : (object[])pDataIN;

            try
            {
                object[] lArrPOUT;
                int result = com.Generic(lArrP, out lArrPOUT);
                pDataOUT = lArrPOUT;
                return result;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {                
                // No reconnect on transport failure or timeout; both report the type name followed
                // by the inactivity message.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + this.Message);
            }
            catch (TimeoutException e)
            {                
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// No reconnect on any failure. Messages put two spaces between the type name and the text,
        /// as in the methods below.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Sends only the program code; errors are handled as in BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// pArrPrograma must be an object[] or null. The service's array comes back through
        /// pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {                
                object[] lArrC = (object[])pArrPrograma;
                object[] lArrPOUT;
                com.BuscarPathProgramaArreglo(lArrC, pStParams, pStTipUsua, pStCodUsua, out lArrPOUT);
                pDataOUT = lArrPOUT;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// The cast is inside the try, so a wrong input type surfaces as a COMException. The
        /// integer result is returned unchanged.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] lArrP = (object[])pDataIN;
                return com.GenerarRMT(lArrP);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] lArrP = (object[])pDataIN;                
                com.AsignaEmpresa(lArrP);                
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Reconnects and repeats once on both transport failure and timeout. On a normal return
        /// pStError carries the service's error text.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] lArrP = (object[])pDataIN;                
                object[] lArrPOut;
                int result = com.EjecutarSQL(lArrP, out lArrPOut, out pStError);
                pDataOUT = lArrPOut;
                return result;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                // Cast again because lArrP from the try block is out of scope here.
                object[] lArrP = (object[])pDataIN;
                object[] lArrPOut;
                int result = com.EjecutarSQL(lArrP, out lArrPOut, out pStError);
                pDataOUT = lArrPOut;
                return result;
            }
            catch (TimeoutException e)
            {
                InicializaServer();
                object[] lArrP = (object[])pDataIN;
                object[] lArrPOut;
                int result = com.EjecutarSQL(lArrP, out lArrPOut, out pStError);
                pDataOUT = lArrPOut;
                return result;
            }            
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        
        /// <summary>
        /// Aborts a faulted channel, because Close on a faulted channel throws, and closes it
        /// gracefully otherwise. Does nothing if Set_Appserver never ran.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((ICommunicationObject)com).State == CommunicationState.Faulted)
                {
                    ((ICommunicationObject)com).Abort();
                }
                else
                {
                    ((ICommunicationObject)com).Close();
                }
            }
        }
    }
}
