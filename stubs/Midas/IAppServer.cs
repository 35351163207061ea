// Stand-in for the IAppServer interface of the Delphi MIDAS type library, which no registry
// serves: only the seven AS_ members that KPnOrden implements, with KPnOrden's signatures.
using System;

namespace Midas
{
    public interface IAppServer
    {
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref Object OwnerData);

        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData);

        object AS_DataRequest(string ProviderName, object Data);

        object AS_GetProviderNames();

        object AS_GetParams(string ProviderName, ref Object OwnerData);

        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref Object OwnerData);

        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref Object OwnerData);
    }
}
