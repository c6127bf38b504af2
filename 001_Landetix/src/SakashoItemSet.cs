using System.Collections;
using System.Runtime.InteropServices;

/// <summary>
/// Wrapper over the native "sakasho" item set entry point.
/// </summary>
public class SakashoItemSet : SakashoAPIBase
{
	[DllImport("sakasho", EntryPoint = "SakashoItemSetGetItemSetRecord")]
	private static extern int SakashoItemSetGetItemSetRecord(int callbackId, string json);

	/// <summary>
	/// Gets the items of the named item set.
	/// </summary>
	public static SakashoAPICallContext GetItemSetRecord(string itemSetName, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["itemSetName"] = itemSetName;
		return new SakashoAPICallContext(Call(SakashoItemSetGetItemSetRecord, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}
}
