// Stand-in for the interop of the MIDAS type library, which cannot be had here. It declares only
// the seven AS_ members that KGnLogaw implements, so a client data set can use it as its
// application server.
namespace Midas
{
    /// <summary>
    /// Provider calls that a client data set sends to its application server.
    /// </summary>
    public interface IAppServer
    {
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData);
        object AS_DataRequest(string ProviderName, object Data);
        object AS_GetProviderNames();
        object AS_GetParams(string ProviderName, ref object OwnerData);
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
    }
}
