/*
 * Declares the dual COM interface through which COM clients reach login, generic, server-date, SQL
 * and program-path operations. KGnLogaw implements it by forwarding each call over WCF.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using LE = KGnLogawBD.ServiceReference; //using de Connected Services

namespace KGnLogawBD
{
    /// <summary>
    /// Compiled clients bind to this fixed interface identifier, so changing it stops them binding.
    /// </summary>
    [ComVisible(true)]
    [Guid("41504149-1684-472B-B21E-E94BF173D40F")]
    public interface IKGnLogaw
    {       
        void Set_Appserver(string valueA, string valueB);             
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
