using System.Collections;
using System.Runtime.InteropServices;

/// <summary>
/// Wrappers over the native "sakasho" payment entry points: the products on sale, the player's
/// virtual currency balances, and buying with them. Purchases through the app store are the
/// native side's; Recover finishes those the store has charged and the server has not yet given.
/// </summary>
public class SakashoPayment : SakashoAPIBase
{
	[DllImport("sakasho", EntryPoint = "SakashoPaymentGetProducts")]
	private static extern int SakashoPaymentGetProducts(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoPaymentPurchaseAndSave")]
	private static extern int SakashoPaymentPurchaseAndSave(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoPaymentPurchase")]
	private static extern int SakashoPaymentPurchase(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoPaymentRecover")]
	private static extern int SakashoPaymentRecover(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoPaymentGetRemainingForCurrencyIds")]
	private static extern int SakashoPaymentGetRemainingForCurrencyIds(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoPaymentGetPurchasingStatus")]
	private static extern int SakashoPaymentGetPurchasingStatus(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoPaymentGetGroupedProductBoughtCount")]
	private static extern int SakashoPaymentGetGroupedProductBoughtCount(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoPaymentGetLotBoxMaster")]
	private static extern int SakashoPaymentGetLotBoxMaster(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoPaymentGetLotBoxForPlayer")]
	private static extern int SakashoPaymentGetLotBoxForPlayer(int callbackId, string json);

	[DllImport("sakasho", EntryPoint = "SakashoPaymentSetBirthday")]
	private static extern int SakashoPaymentSetBirthday(int callbackId, string json);

	/// <summary>
	/// Gets one page (from 1) of ipp of the products matching criteria.
	/// </summary>
	public static SakashoAPICallContext GetProducts(SakashoProductCriteria criteria, int page, int ipp, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		if (criteria != null) {
			hashtable["currencyId"] = criteria.CurrencyId;
			if (criteria.Label.HasValue) {
				hashtable["label"] = criteria.Label.Value;
			}
			if (criteria.ProductType.HasValue) {
				hashtable["productType"] = criteria.ProductType.Value;
			}
		}
		hashtable["page"] = page;
		hashtable["ipp"] = ipp;
		return new SakashoAPICallContext(Call(SakashoPaymentGetProducts, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}

	/// <summary>
	/// Buys quantity of the product with the player's balance of currencyId.
	/// </summary>
	public static SakashoAPICallContext Purchase(int productId, int quantity, int currencyId, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["productId"] = productId;
		hashtable["quantity"] = quantity;
		hashtable["currencyId"] = currencyId;
		return new SakashoAPICallContext(Call(SakashoPaymentPurchase, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}

	/// <summary>
	/// Purchase, and in the same request keeps playerSaveData (a JSON object by name) under names,
	/// as the message queues' AndSave calls do.
	/// </summary>
	public static SakashoAPICallContext PurchaseAndSave(int productId, int quantity, int currencyId, string[] names, string playerSaveData, string token, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["productId"] = productId;
		hashtable["quantity"] = quantity;
		hashtable["currencyId"] = currencyId;
		hashtable["names"] = new ArrayList(names);
		hashtable["playerSaveData"] = playerSaveData;
		if (token != null) {
			hashtable["token"] = token;
		}
		return new SakashoAPICallContext(Call(SakashoPaymentPurchaseAndSave, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}

	public static SakashoAPICallContext Recover(SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		return new SakashoAPICallContext(Call(SakashoPaymentRecover, string.Empty, onSuccess, onError));
	}

	/// <summary>
	/// Gets the player's balance of each of the currencies.
	/// </summary>
	public static SakashoAPICallContext GetRemainingForCurrencyIds(int[] currencyIds, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["currencyIds"] = currencyIds == null ? null : new ArrayList(currencyIds);
		return new SakashoAPICallContext(Call(SakashoPaymentGetRemainingForCurrencyIds, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}

	public static SakashoAPICallContext GetPurchasingStatus(SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		return new SakashoAPICallContext(Call(SakashoPaymentGetPurchasingStatus, string.Empty, onSuccess, onError));
	}

	/// <summary>
	/// Counts how many of the products of each group the player has bought.
	/// </summary>
	public static SakashoAPICallContext GetGroupedProductBoughtCount(int[] groupKeys, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["groupKeys"] = groupKeys == null ? null : new ArrayList(groupKeys);
		return new SakashoAPICallContext(Call(SakashoPaymentGetGroupedProductBoughtCount, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}

	/// <summary>
	/// Gets the contents of the box lot product's box number boxNumber.
	/// </summary>
	public static SakashoAPICallContext GetLotBoxMaster(int productId, int boxNumber, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["productId"] = productId;
		hashtable["boxNumber"] = boxNumber;
		return new SakashoAPICallContext(Call(SakashoPaymentGetLotBoxMaster, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}

	/// <summary>
	/// Gets what is left in the player's current box of the box lot product.
	/// </summary>
	public static SakashoAPICallContext GetLotBoxForPlayer(int productId, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["productId"] = productId;
		return new SakashoAPICallContext(Call(SakashoPaymentGetLotBoxForPlayer, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}

	/// <summary>
	/// Tells the store the player's birth year and month, which its age limits on purchases read.
	/// </summary>
	public static SakashoAPICallContext SetBirthday(int year, int month, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["year"] = year;
		hashtable["month"] = month;
		return new SakashoAPICallContext(Call(SakashoPaymentSetBirthday, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}
}
