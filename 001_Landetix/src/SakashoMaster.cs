using System.Collections;
using System.Runtime.InteropServices;

/// <summary>
/// Wrapper over the native "sakasho" master data entry point.
/// </summary>
public class SakashoMaster : SakashoAPIBase
{
	[DllImport("sakasho", EntryPoint = "SakashoMasterGetMasters")]
	private static extern int SakashoMasterGetMasters(int callbackId, string json);

	/// <summary>
	/// Gets the named master tables; the answer holds "master": {name: {"data": [rows]}}.
	/// </summary>
	public static SakashoAPICallContext GetMasters(string[] names, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["names"] = names == null ? null : new ArrayList(names);
		return new SakashoAPICallContext(Call(SakashoMasterGetMasters, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}
}
