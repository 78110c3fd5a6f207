// Stand-in for the Midas type library's IAppServer interface, which a COM client calls on KNmRpico to
// reach the application server's data providers. The type library can't be had here: this declares only
// the seven members KNmRpico implements, with the signatures it uses.

namespace Midas
{
	/// <summary>
	/// Data-provider calls of a Midas application server.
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
