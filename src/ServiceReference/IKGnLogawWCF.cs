/*
 * Describes the remote service as a session-based WCF contract that KGnLogaw builds its channel
 * from. Each method is one request/reply operation identified by its action name. Most parameters
 * are object or object[] so COM variant arrays can pass through. The known-type attribute lets the
 * serializer accept object[] where object is declared.
 */
namespace KGnLogawBD.ServiceReference {
    using System;
    
    
    /// <summary>
    /// Tool-generated, so regenerating the reference overwrites hand edits. SessionMode.Required
    /// makes channel creation fail unless the binding supports sessions. ConfigurationName is the
    /// name endpoint configuration uses for this contract.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKGnLogawWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IKGnLogawWCF {
        
        /// <summary>
        /// Action names must match the service's exactly, or the service rejects the message. Out
        /// and ref values travel back in the reply.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnLogawWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKGnLogawWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);

        /// <summary>
        /// Params is typed object[] here, which is why KGnLogaw.AS_GetRecords wraps single values
        /// first.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnLogawWCF/AS_GetRecords", ReplyAction="http://kactus/IKGnLogawWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        /// <summary>
        /// Data must be an array; KGnLogaw supplies { "" } for a Null variant.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnLogawWCF/AS_DataRequest", ReplyAction="http://kactus/IKGnLogawWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnLogawWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKGnLogawWCF/AS_GetProviderNamesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetProviderNames();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnLogawWCF/AS_GetParams", ReplyAction="http://kactus/IKGnLogawWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnLogawWCF/AS_RowRequest", ReplyAction="http://kactus/IKGnLogawWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        /// <summary>
        /// Not one-way, so the caller waits for the reply that updates Params and OwnerData.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnLogawWCF/AS_Execute", ReplyAction="http://kactus/IKGnLogawWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        /// <summary>
        /// Only this operation and EjecutarSQL return an error string through an out parameter.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnLogawWCF/ProgramLogin", ReplyAction="http://kactus/IKGnLogawWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnLogawWCF/Generic", ReplyAction="http://kactus/IKGnLogawWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        /// <summary>
        /// This operation and ActualizarSalidas use only typed values, so they carry no known-type
        /// attribute.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnLogawWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKGnLogawWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnLogawWCF/ActualizarSalidas", ReplyAction="http://kactus/IKGnLogawWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnLogawWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKGnLogawWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnLogawWCF/GenerarRMT", ReplyAction="http://kactus/IKGnLogawWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnLogawWCF/AsignaEmpresa", ReplyAction="http://kactus/IKGnLogawWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        /// <summary>
        /// Same shape as ProgramLogin: array in, array and error text out, int code returned.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKGnLogawWCF/EjecutarSQL", ReplyAction="http://kactus/IKGnLogawWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
