using System.Collections;
using System.Runtime.InteropServices;

/// <summary>
/// Wrapper over the native "sakasho" entry point that files an analytics record on the server.
/// </summary>
public class SakashoLog : SakashoAPIBase
{
	[DllImport("sakasho", EntryPoint = "SakashoLogSendLog")]
	private static extern int SakashoLogSendLog(int callbackId, string json);

	/// <summary>
	/// Sends one record: its fields under label.
	/// </summary>
	public static SakashoAPICallContext SendLog(string label, IDictionary fields, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["label"] = label;
		hashtable["log"] = fields;
		return new SakashoAPICallContext(Call(SakashoLogSendLog, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}
}
