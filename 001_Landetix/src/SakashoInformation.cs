using System.Runtime.InteropServices;
using System.Collections;
using Sakasho.JSON;

/// <summary>
/// Static wrappers over the native "sakasho" information entry points. They follow the same
/// Hashtable, then MiniJSON, then Call pattern as SakashoGuild.
/// </summary>
public class SakashoInformation : SakashoAPIBase
{
	// API縺ｸ縺ｮ繧ｳ繝ｼ繝臥畑pinvoke螳夂ｾｩ

	[DllImport ("sakasho", EntryPoint = "SakashoInformationGetInformation")]
	private static extern int SakashoInformationGetInformation (int callbackId, string json);

	/// <summary>
	/// The EntryPoint must match the exported native symbol exactly, and the signature must stay
	/// (int callbackId, string json) -&gt; int.
	/// </summary>
	[DllImport ("sakasho", EntryPoint = "SakashoInformationGetInformationRecord")]
	private static extern int SakashoInformationGetInformationRecord (int callbackId, string json);

	[DllImport ("sakasho", EntryPoint = "SakashoInformationGetInformationRecords")]
	private static extern int SakashoInformationGetInformationRecords (int callbackId, string json);

	// 竊鷹PI縺ｸ縺ｮ繧ｳ繝ｼ繝臥畑pinvoke螳夂ｾｩ

	/// <summary>
	/// Gets a page of information entries.
	/// </summary>
	/// <param name="page">Page number</param>
	/// <param name="ipp">Items per page</param>
	/// <param name="onSuccess">謌仙粥譎ゅ・繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <param name="onError">螟ｱ謨玲凾縺ｮ繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <returns>API蜻ｼ縺ｳ蜃ｺ縺礼憾諷九・繝ｳ繝峨Ν</returns>
	public static SakashoAPICallContext GetInformation (
		int page,
		int ipp,
		SakashoSystemCallback.OnSuccess onSuccess,
		SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable ();
		// page and ipp are always sent unchecked. Zero or negative values reach the native call
		// unchanged.
		hashtable ["page"] = page;
		hashtable ["ipp"] = ipp;
		string json = MiniJSON.jsonEncode (hashtable);
	
		return new SakashoAPICallContext(SakashoInformation.Call (
			SakashoInformationGetInformation, json, onSuccess, onError));
	}

	/// <summary>
	/// Gets the information entry with the given ID.
	/// </summary>
	/// <param name="id">Information ID</param>
	/// <param name="onSuccess">謌仙粥譎ゅ・繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <param name="onError">螟ｱ謨玲凾縺ｮ繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <returns>API蜻ｼ縺ｳ蜃ｺ縺礼憾諷九・繝ｳ繝峨Ν</returns>
	public static SakashoAPICallContext GetInformationRecord (
		int id,
		SakashoSystemCallback.OnSuccess onSuccess,
		SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable ();
		hashtable ["id"] = id;
		string json = MiniJSON.jsonEncode (hashtable);

		return new SakashoAPICallContext(SakashoInformation.Call (
			SakashoInformationGetInformationRecord, json, onSuccess, onError));
	}
	
	/// <summary>
	/// Gets the information entries with the given unique keys; null keys are skipped.
	/// </summary>
	/// <param name="uniqueKeys">Unique keys</param>
	/// <param name="onSuccess">謌仙粥譎ゅ・繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <param name="onError">螟ｱ謨玲凾縺ｮ繧ｳ繝ｼ繝ｫ繝舌ャ繧ｯ</param>
	/// <returns>API蜻ｼ縺ｳ蜃ｺ縺礼憾諷九・繝ｳ繝峨Ν</returns>
	public static SakashoAPICallContext GetInformationRecords(
		string[] uniqueKeys,
		SakashoSystemCallback.OnSuccess onSuccess,
		SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable ();
		if (null != uniqueKeys) {
			ArrayList _uniqueKeys = new ArrayList ();
			foreach (string uniqueKey in uniqueKeys) {
				// Null keys are skipped, so the list can be shorter than the input. For example,
				// {"a", null, "b"} sends ["a", "b"], and an array holding only nulls sends an
				// empty list.
				if (null != uniqueKey) {
					_uniqueKeys.Add (uniqueKey);
				}
			}
			hashtable ["uniqueKeys"] = _uniqueKeys;
		} else {
			// A null array, unlike an array of nulls, writes the key with a null value, giving
			// "uniqueKeys": null.
			hashtable ["uniqueKeys"] = null;
		}
		string json = MiniJSON.jsonEncode (hashtable);
	
		return new SakashoAPICallContext(SakashoInformation.Call (
			SakashoInformationGetInformationRecords, json, onSuccess, onError));
	}
}
