using System.Runtime.InteropServices;
using Sakasho.JSON;

/// <summary>
/// Wrappers for listing feedback categories and posting feedback through the native library.
/// </summary>
public class SakashoOpinion : SakashoAPIBase
{
    /// <summary>
	/// 意見カテゴリ情報を取得する
	/// </summary>
	/// <returns>API実行結果オブジェクト</returns>
	/// <param name="callbackId">Callback identifier.</param>
	/// <param name="json">JSON.</param>
	[DllImport("sakasho", EntryPoint = "SakashoOpinionGetOpinionCategories")]
	static extern int SakashoOpinionGetOpinionCategories(int callbackId, string json);

	/// <summary>
	/// 意見を投稿する
	/// </summary>
	/// <returns>API実行結果オブジェクト</returns>
	/// <param name="callbackId">Callback identifier.</param>
	/// <param name="json">JSON.</param>
	[DllImport("sakasho", EntryPoint = "SakashoOpinionPostOpinion")]
	static extern int SakashoOpinionPostOpinion(int callbackId, string json);

	/// <summary>
	/// 意見カテゴリ一覧を取得する
	/// </summary>
	/// <returns>呼び出しファサード</returns>
	/// <param name="onSuccess">成功時コールバック</param>
	/// <param name="onError">失敗時コールバック</param>
	public static SakashoAPICallContext GetOpinionCategories(SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		// This call takes no parameters, so string.Empty is passed instead of an encoded JSON
		// object.
		return new SakashoAPICallContext(Call(SakashoOpinionGetOpinionCategories, string.Empty, onSuccess, onError));
	}

	/// <summary>
	/// 意見を投稿する
	/// </summary>
	/// <returns>呼び出しファサード</returns>
	/// <param name="categoryId">意見カテゴリID</param>
	/// <param name="message">意見</param>
	/// <param name="onSuccess">成功時コールバック</param>
	/// <param name="onError">失敗時コールバック</param>
	public static SakashoAPICallContext PostOpinion(int? categoryId, string message, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		// Both fields are optional and left out when null. With both null the request is an empty
		// JSON object, and it is still sent.
		System.Collections.Hashtable h = new System.Collections.Hashtable();
		if(categoryId != null) {
			h["categoryId"] = categoryId;
		}
		
		if(message != null) {
			h["message"] = message;
		}
		var jsonString = MiniJSON.jsonEncode(h);
		return new SakashoAPICallContext(Call(SakashoOpinionPostOpinion, jsonString, onSuccess, onError));
	}
}
