/*
 * Asks the native sakasho library for a normal lottery result: the product ID and quantity are
 * packed into a JSON object, which is handed with both callbacks to the inherited Call helper.
 */
using System.Runtime.InteropServices;
using Sakasho.JSON;

public class SakashoNormalLotProduct : SakashoAPIBase
{
    /// <summary>
	/// 通常抽選結果を取得する
	/// </summary>
	/// <returns>API実行結果オブジェクト</returns>
	/// <param name="callbackId">Callback identifier.</param>
	/// <param name="json">JSON.</param>
	[DllImport("sakasho", EntryPoint = "SakashoNormalLotProductGetNormalLotItems")]
	static extern int SakashoNormalLotProductGetNormalLotItems(int callbackId, string json);

	/// <summary>
	/// 通常抽選結果を取得する
	/// </summary>
	/// <returns>呼び出しファサードインスタンス</returns>
	/// <param name="productId">在庫管理ID</param>
	/// <param name="quantity">抽選個数</param>
	/// <param name="onSuccess">成功時コールバック</param>
	/// <param name="onError">失敗時コールバック</param>
	public static SakashoAPICallContext GetNormalLotItems(int productId, int quantity, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		System.Collections.Hashtable h = new System.Collections.Hashtable();
		// Both keys are always written, with no range check here, so zero or negative values go
		// out unchanged.
		h["productId"] = productId;
		h["quantity"] = quantity;
		// For productId 5 and quantity 3, the JSON holds productId 5 and quantity 3; Hashtable key
		// order is not fixed.
		var jsonString = MiniJSON.jsonEncode(h);
		// Call's result is wrapped in a new SakashoAPICallContext for the caller.
		return new SakashoAPICallContext(Call(SakashoNormalLotProductGetNormalLotItems, jsonString, onSuccess, onError));
	}
}
