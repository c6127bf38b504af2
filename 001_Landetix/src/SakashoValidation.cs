using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// Wrapper over the native "sakasho" entry point that checks texts the player wrote (names,
/// messages) against the server's word list.
/// </summary>
public class SakashoValidation : SakashoAPIBase
{
	[DllImport("sakasho", EntryPoint = "SakashoValidationValidate")]
	private static extern int SakashoValidationValidate(int callbackId, string json);

	/// <summary>
	/// Checks each text of texts (by its field name); a text that must be corrected fails the call
	/// with SakashoErrorId.ErrorValidationCorrectionRequired and the fields in the error's detail.
	/// </summary>
	public static SakashoAPICallContext Validate(Dictionary<string, string> texts, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["texts"] = texts == null ? new Hashtable() : new Hashtable(texts);
		return new SakashoAPICallContext(Call(SakashoValidationValidate, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}
}
