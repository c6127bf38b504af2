using System.Collections;
using System.Runtime.InteropServices;

/// <summary>
/// Wrapper over the native "sakasho" inventory entry point.
/// </summary>
public class SakashoInventory : SakashoAPIBase
{
	[DllImport("sakasho", EntryPoint = "SakashoInventoryReceiveVirtualCurrencyFromInventory")]
	private static extern int SakashoInventoryReceiveVirtualCurrencyFromInventory(int callbackId, string json);

	/// <summary>
	/// Moves the virtual currency held in the given inventory entries into the player's balance.
	/// </summary>
	public static SakashoAPICallContext ReceiveVirtualCurrencyFromInventory(int[] ids, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["ids"] = ids == null ? null : new ArrayList(ids);
		return new SakashoAPICallContext(Call(SakashoInventoryReceiveVirtualCurrencyFromInventory, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}
}
