using System.Collections;
using System.Runtime.InteropServices;

/// <summary>
/// Wrappers over the native "sakasho" inventory entry points.
/// </summary>
public class SakashoInventory : SakashoAPIBase
{
	[DllImport("sakasho", EntryPoint = "SakashoInventoryReceiveVirtualCurrencyFromInventory")]
	private static extern int SakashoInventoryReceiveVirtualCurrencyFromInventory(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoInventoryGetInventories")]
	private static extern int SakashoInventoryGetInventories(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoInventoryGetInventoryRecords")]
	private static extern int SakashoInventoryGetInventoryRecords(int callbackId, string json);

	/// <summary>
	/// Gets one page (from 1) of ipp of the player's inventory (the present box): only the entries
	/// not yet received when onlyUnreceived, and only those of itemType. The answer holds
	/// "inventories" and the "previous_page", "current_page" and "next_page" (0: none).
	/// </summary>
	public static SakashoAPICallContext GetInventories(int page, int ipp, bool onlyUnreceived, int itemType, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["page"] = page;
		hashtable["ipp"] = ipp;
		hashtable["onlyUnreceived"] = onlyUnreceived;
		hashtable["itemType"] = itemType;
		return new SakashoAPICallContext(Call(SakashoInventoryGetInventories, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}

	/// <summary>
	/// Moves the virtual currency held in the given inventory entries into the player's balance.
	/// </summary>
	public static SakashoAPICallContext ReceiveVirtualCurrencyFromInventory(int[] ids, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["ids"] = ids == null ? null : new ArrayList(ids);
		return new SakashoAPICallContext(Call(SakashoInventoryReceiveVirtualCurrencyFromInventory, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}

	/// <summary>
	/// Gets the player's inventory entries of the given ids ("inventories"); an id the inventory
	/// does not hold fails the call.
	/// </summary>
	public static SakashoAPICallContext GetInventoryRecords(int[] ids, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["ids"] = ids == null ? null : new ArrayList(ids);
		return new SakashoAPICallContext(Call(SakashoInventoryGetInventoryRecords, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}
}
