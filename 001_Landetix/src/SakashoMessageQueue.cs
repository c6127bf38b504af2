using System.Runtime.InteropServices;
using Sakasho.JSON;

/// <summary>
/// Static wrappers that pack their arguments into one Hashtable, encode it with MiniJSON and pass
/// the string to the matching native "sakasho" entry point through Call. Each public method wraps
/// Call's result in a SakashoAPICallContext, and results come back through onSuccess or onError.
/// </summary>
public class SakashoMessageQueue : SakashoAPIBase
{
    /// <summary>
	/// メッセージキューを削除する
	/// </summary>
	/// <returns>API実行結果オブジェクト</returns>
	/// <param name="callbackId">Callback identifier.</param>
	/// <param name="json">JSON.</param>
	[DllImport("sakasho", EntryPoint = "SakashoMessageQueueDeleteMessageQueues")]
	static extern int SakashoMessageQueueDeleteMessageQueues(int callbackId, string json);

	/// <summary>
	/// メッセージキューを削除する
	/// </summary>
	/// <returns>API実行結果オブジェクト</returns>
	/// <param name="callbackId">Callback identifier.</param>
	/// <param name="json">JSON.</param>
	[DllImport("sakasho", EntryPoint = "SakashoMessageQueueDeleteMessageQueuesAndSave")]
	static extern int SakashoMessageQueueDeleteMessageQueuesAndSave(int callbackId, string json);

	/// <summary>
	/// 受信メッセージキューを取得する
	/// </summary>
	/// <returns>API実行結果オブジェクト</returns>
	/// <param name="callbackId">Callback identifier.</param>
	/// <param name="json">JSON.</param>
	[DllImport("sakasho", EntryPoint = "SakashoMessageQueueGetMessageQueues")]
	static extern int SakashoMessageQueueGetMessageQueues(int callbackId, string json);

	/// <summary>
	/// メッセージを送信する
	/// </summary>
	/// <returns>API実行結果オブジェクト</returns>
	/// <param name="callbackId">Callback identifier.</param>
	/// <param name="json">JSON.</param>
	[DllImport("sakasho", EntryPoint = "SakashoMessageQueueSendMessageQueues")]
	static extern int SakashoMessageQueueSendMessageQueues(int callbackId, string json);

	/// <summary>
	/// メッセージを送信する
	/// </summary>
	/// <returns>API実行結果オブジェクト</returns>
	/// <param name="callbackId">Callback identifier.</param>
	/// <param name="json">JSON.</param>
	[DllImport("sakasho", EntryPoint = "SakashoMessageQueueSendMessageQueuesAndSave")]
	static extern int SakashoMessageQueueSendMessageQueuesAndSave(int callbackId, string json);

	/// <summary>
	/// 受信メッセージを取得する
	/// バックグラウンドでの実行となります
	/// </summary>
	/// <returns>呼び出しファサードインスタンス</returns>
	/// <param name="ipp">取得するレコード数</param>
	/// <param name="onSuccess">成功時コールバック</param>
	/// <param name="onError">失敗時コールバック</param>
	public static SakashoAPICallContext GetMessageQueues(int ipp, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		// No filter is given beyond a new default SakashoMessageCriteria, so "label" is sent only
		// if that object's Label is non-null.
		return GetMessageQueues(new SakashoMessageCriteria(), ipp, onSuccess, onError);
	}

	/// <summary>
	/// メッセージを送信する
	/// メッセージの送信はバックグラウンドで行われます
	/// </summary>
	/// <returns>呼び出しファサードインスタンス</returns>
	/// <param name="playerIds">送信対象者のユーザーIDリスト</param>
	/// <param name="message">メッセージ</param>
	/// <param name="expiredAt">有効期限</param>
	/// <param name="serverDeleteFlag">送信後の削除フラグ</param>
	/// <param name="onSuccess">成功時コールバック</param>
	/// <param name="onError">失敗時コールバック</param>
	public static SakashoAPICallContext SendMessageQueues(int[] playerIds, string message, string expiredAt, bool serverDeleteFlag, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		// Label is null here, so the request carries no "label" key.
		return SendMessageQueues(playerIds, message, null, expiredAt, serverDeleteFlag, onSuccess, onError);
	}

	/// <summary>
	/// メッセージを送信する
	/// メッセージの送信はバックグラウンドで行われます
	/// </summary>
	/// <returns>呼び出しファサードインスタンス</returns>
	/// <param name="playerIds">送信対象者のユーザーIDリスト</param>
	/// <param name="message">メッセージ</param>
	/// <param name="expiredAt">有効期限</param>
	/// <param name="serverDeleteFlag">送信後の削除フラグ</param>
	/// <param name="names">saveDataに割り当てられた名前のリスト</param>
	/// <param name="playerSaveData">セーブデータとして保存する為にロードバランササーバに渡すデータ</param>
	/// <param name="token">次回セーブ時に必要になるトークンを渡す</param>
	/// <param name="onSuccess">成功時コールバック</param>
	/// <param name="onError">失敗時コールバック</param>
	public static SakashoAPICallContext SendMessageQueuesAndSave(int[] playerIds, string message, string expiredAt, bool serverDeleteFlag, string[] names, string playerSaveData, string token, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		// Passes the caller's token on, while label is null so "label" is left out.
		return SendMessageQueuesAndSave(playerIds, message, null, expiredAt, serverDeleteFlag, names, playerSaveData, token, onSuccess, onError);
	}

	/// <summary>
	/// メッセージを送信し、あわせてセーブデータを保存する
	/// </summary>
	/// <returns>呼び出しファサードインスタンス</returns>
	/// <param name="playerIds">送信対象者のユーザーIDリスト</param>
	/// <param name="message">メッセージ</param>
	/// <param name="expiredAt">有効期限</param>
	/// <param name="serverDeleteFlag">送信後の削除フラグ</param>
	/// <param name="names">saveDataに割り当てられた名前のリスト</param>
	/// <param name="playerSaveData">セーブデータとして保存する為にロードバランササーバに渡すデータ</param>
	/// <param name="onSuccess">成功時コールバック</param>
	/// <param name="onError">失敗時コールバック</param>
	public static SakashoAPICallContext SendMessageQueuesAndSave(int[] playerIds, string message, string expiredAt, bool serverDeleteFlag, string[] names, string playerSaveData, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		// Same as the token overload but with a null token, so "token" is left out of the request.
		return SendMessageQueuesAndSave(playerIds, message, null, expiredAt, serverDeleteFlag, names, playerSaveData, null, onSuccess, onError);
	}

	/// <summary>
	/// 受信メッセージを削除する
	/// </summary>
	/// <returns>呼び出しファサードインスタンス</returns>
	/// <param name="ids">削除するメッセージのIDリスト</param>
	/// <param name="onSuccess">成功時コールバック</param>
	/// <param name="onError">失敗時コールバック</param>
	public static SakashoAPICallContext DeleteMessageQueues(int[] ids, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		// A null ids is sent as an explicit "ids": null, while an empty array becomes an empty
		// list, so the two produce different requests.
		System.Collections.Hashtable h = new System.Collections.Hashtable();
		if (ids != null) {
			// The ints are copied into an ArrayList for MiniJSON, keeping the caller's order and
			// any duplicates.
			var list = new System.Collections.ArrayList();
			for (int i = 0, c = ids.Length; i < c; ++i) {
				list.Add(ids[i]);
			}
			h["ids"] = list;
		} else {
			h["ids"] = null;
		}
		
		var jsonString = MiniJSON.jsonEncode(h);
		return new SakashoAPICallContext(Call(SakashoMessageQueueDeleteMessageQueues, jsonString, onSuccess, onError));
	}

	/// <summary>
	/// 受信メッセージを削除し、あわせてセーブデータを保存する
	/// </summary>
	/// <returns>呼び出しファサードインスタンス</returns>
	/// <param name="ids">削除するメッセージのIDリスト</param>
	/// <param name="names">セーブに含めるデータの名前のリスト</param>
	/// <param name="playerSaveData">セーブデータとして保存するデータ</param>
	/// <param name="token">次回セーブ時に必要になるトークン</param>
	/// <param name="onSuccess">成功時コールバック</param>
	/// <param name="onError">失敗時コールバック</param>
	public static SakashoAPICallContext DeleteMessageQueuesAndSave(int[] ids, string[] names, string playerSaveData, string token, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		// Builds the same "ids" entry as DeleteMessageQueues and then adds the save fields.
		System.Collections.Hashtable h = new System.Collections.Hashtable();
		if (ids != null) {
			var list = new System.Collections.ArrayList();
			for (int i = 0, c = ids.Length; i < c; ++i) {
				list.Add(ids[i]);
			}
			h["ids"] = list;
		} else {
			h["ids"] = null;
		}
		
		// Null entries are dropped, so ["a", null, "b"] goes out as two names. A null array is
		// still sent as "names": null.
		if (names != null) {
			var list = new System.Collections.ArrayList();
			for (int i = 0, c = names.Length; i < c; ++i) {
				if(names[i] != null) {
				    list.Add(names[i]);
				}
			}
			h["names"] = list;
		} else {
			h["names"] = null;
		}
		
		// Unlike ids and names, playerSaveData and token are left out when null rather than sent
		// as JSON null.
		if (playerSaveData != null) {
			h["playerSaveData"] = playerSaveData;
		}
		
		if (token != null) {
			h["token"] = token;
		}
		
		var jsonString = MiniJSON.jsonEncode(h);
		return new SakashoAPICallContext(Call(SakashoMessageQueueDeleteMessageQueuesAndSave, jsonString, onSuccess, onError));
	}

	/// <summary>
	/// 受信メッセージを削除し、あわせてセーブデータを保存する
	/// </summary>
	/// <returns>呼び出しファサードインスタンス</returns>
	/// <param name="ids">削除するメッセージのIDリスト</param>
	/// <param name="names">セーブに含めるデータの名前のリスト</param>
	/// <param name="playerSaveData">セーブデータとして保存するデータ</param>
	/// <param name="onSuccess">成功時コールバック</param>
	/// <param name="onError">失敗時コールバック</param>
	public static SakashoAPICallContext DeleteMessageQueuesAndSave(int[] ids, string[] names, string playerSaveData, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		// Forwards with a null token, so "token" is left out.
		return DeleteMessageQueuesAndSave(ids, names, playerSaveData, null, onSuccess, onError);
	}

	/// <summary>
	/// 受信メッセージを取得する
	/// バックグラウンドでの実行となります
	/// </summary>
	/// <returns>呼び出しファサードインスタンス</returns>
	/// <param name="criteria">メッセージ取得条件</param>
	/// <param name="ipp">取得するレコード数</param>
	/// <param name="onSuccess">成功時コールバック</param>
	/// <param name="onError">失敗時コールバック</param>
	public static SakashoAPICallContext GetMessageQueues(SakashoMessageCriteria criteria, int ipp, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		// "label" is set only when criteria and its Label are both non-null, otherwise the request
		// holds just "ipp".
		int? label = null;
		var h = new System.Collections.Hashtable();
		if(criteria != null) {
			label = criteria.Label;
			if(label != null) {
			    h["label"] = label;
			}
		}
		// ipp is always sent and is not range-checked here, so a zero or negative value goes out
		// as given.
		h["ipp"] = ipp;
		var jsonString = MiniJSON.jsonEncode(h);
		return new SakashoAPICallContext(Call(SakashoMessageQueueGetMessageQueues, jsonString, onSuccess, onError));
	}

	/// <summary>
	/// メッセージを送信する
	/// メッセージの送信はバックグラウンドで行われます
	/// </summary>
	/// <returns>呼び出しファサードインスタンス</returns>
	/// <param name="playerIds">送信対象者のユーザーIDリスト</param>
	/// <param name="message">メッセージ</param>
	/// <param name="label">ラベル</param>
	/// <param name="expiredAt">有効期限</param>
	/// <param name="serverDeleteFlag">送信後の削除フラグ</param>
	/// <param name="onSuccess">成功時コールバック</param>
	/// <param name="onError">失敗時コールバック</param>
	public static SakashoAPICallContext SendMessageQueues(int[] playerIds, string message, int? label, string expiredAt, bool serverDeleteFlag, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		// "playerIds" is always present, as null or a list, while message, label and expiredAt
		// appear only when non-null.
		System.Collections.Hashtable h = new System.Collections.Hashtable();
		if (playerIds != null) {
			var list = new System.Collections.ArrayList();
			for (int i = 0, c = playerIds.Length; i < c; ++i) {
				list.Add(playerIds[i]);
			}
			h["playerIds"] = list;
		} else {
			h["playerIds"] = null;
		}
		if (message != null) {
			h["message"] = message;
		}
		if (label != null) {
			h["label"] = label;
		}
		if (expiredAt != null) {
			h["expiredAt"] = expiredAt;
		}
		// serverDeleteFlag is always sent, so false is explicit rather than missing.
		h["serverDeleteFlag"] = serverDeleteFlag;
		var jsonString = MiniJSON.jsonEncode(h);
		return new SakashoAPICallContext(Call(SakashoMessageQueueSendMessageQueues, jsonString, onSuccess, onError));
	}

	/// <summary>
	/// メッセージを送信し、あわせてセーブデータを保存する
	/// </summary>
	/// <returns>呼び出しファサードインスタンス</returns>
	/// <param name="playerIds">送信対象者のユーザーIDリスト</param>
	/// <param name="message">メッセージ</param>
	/// <param name="label">ラベル</param>
	/// <param name="expiredAt">有効期限</param>
	/// <param name="serverDeleteFlag">送信後の削除フラグ</param>
	/// <param name="names">セーブに含めるデータの名前のリスト</param>
	/// <param name="playerSaveData">セーブデータとして保存するデータ</param>
	/// <param name="onSuccess">成功時コールバック</param>
	/// <param name="onError">失敗時コールバック</param>
	public static SakashoAPICallContext SendMessageQueuesAndSave(int[] playerIds, string message, int? label, string expiredAt, bool serverDeleteFlag, string[] names, string playerSaveData, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		// The overload with a label but no token, so "token" is left out.
		return SendMessageQueuesAndSave(playerIds, message, label, expiredAt, serverDeleteFlag, names, playerSaveData, null, onSuccess, onError);
	}

	/// <summary>
	/// メッセージを送信し、あわせてセーブデータを保存する
	/// </summary>
	/// <returns>呼び出しファサードインスタンス</returns>
	/// <param name="playerIds">送信対象者のユーザーIDリスト</param>
	/// <param name="message">メッセージ</param>
	/// <param name="label">ラベル</param>
	/// <param name="expiredAt">有効期限</param>
	/// <param name="serverDeleteFlag">送信後の削除フラグ</param>
	/// <param name="names">セーブに含めるデータの名前のリスト</param>
	/// <param name="playerSaveData">セーブデータとして保存するデータ</param>
	/// <param name="token">次回セーブ時に必要になるトークン</param>
	/// <param name="onSuccess">成功時コールバック</param>
	/// <param name="onError">失敗時コールバック</param>
	private static SakashoAPICallContext SendMessageQueuesAndSave(int[] playerIds, string message, int? label, string expiredAt, bool serverDeleteFlag, string[] names, string playerSaveData, string token, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		// This is the only method that sends a token, and every public SendMessageQueuesAndSave
		// overload ends here. "playerIds", "names" and "serverDeleteFlag" are always present (the
		// arrays as null when null), and the other fields appear only when non-null.
		System.Collections.Hashtable h = new System.Collections.Hashtable();
		if (playerIds != null) {
			var list = new System.Collections.ArrayList();
			for (int i = 0, c = playerIds.Length; i < c; ++i) {
				list.Add(playerIds[i]);
			}
			h["playerIds"] = list;
		} else {
			h["playerIds"] = null;
		}
		
		if (message != null) {
			h["message"] = message;
		}
		
		if (label != null) {
			h["label"] = label;
		}
		
		if (expiredAt != null) {
			h["expiredAt"] = expiredAt;
		}
		
		h["serverDeleteFlag"] = serverDeleteFlag;
		
		// Null names are skipped, so the list can be shorter than the array passed in.
		if (names != null) {
			var list = new System.Collections.ArrayList();
			for (int i = 0, c = names.Length; i < c; ++i) {
				if(names[i] != null) {
				    list.Add(names[i]);
				}
			}
			h["names"] = list;
		} else {
			h["names"] = null;
		}
		
		if (playerSaveData != null) {
			h["playerSaveData"] = playerSaveData;
		}
		
		if (token != null) {
			h["token"] = token;
		}
		
		var jsonString = MiniJSON.jsonEncode(h);
		return new SakashoAPICallContext(Call(SakashoMessageQueueSendMessageQueuesAndSave, jsonString, onSuccess, onError));
	}

}
