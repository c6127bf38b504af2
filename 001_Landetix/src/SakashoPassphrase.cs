using System.Runtime.InteropServices;
using Sakasho.JSON;

/// <summary>
/// Wrapper for fetching the account passphrase through the native library.
/// </summary>
public class SakashoPassphrase : SakashoAPIBase
{
    /// <summary>
	/// パスフレーズ情報を取得する
	/// </summary>
	/// <returns>API実行結果オブジェクト</returns>
	/// <param name="callbackId">Callback identifier.</param>
	/// <param name="json">JSON.</param>
	[DllImport("sakasho", EntryPoint = "SakashoPassphraseGetPassphrase")]
	static extern int SakashoPassphraseGetPassphrase(int callbackId, string json);

	/// <summary>
	/// パスフレーズを取得する
	/// </summary>
	/// <returns>呼び出しファサード</returns>
	/// <param name="onSuccess">成功時コールバック</param>
	/// <param name="onError">失敗時コールバック</param>
	public static SakashoAPICallContext GetPassphrase(SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		// This call takes no parameters, so string.Empty is passed rather than an encoded JSON
		// object.
		return new SakashoAPICallContext(Call(SakashoPassphraseGetPassphrase, string.Empty, onSuccess, onError));
	}
}
