using System.Collections;
using System.Runtime.InteropServices;

/// <summary>
/// Wrapper over the native "sakasho" support inquiry entry point.
/// </summary>
public class SakashoInquiry : SakashoAPIBase
{
	[DllImport("sakasho", EntryPoint = "SakashoInquiryGetInquiryResponsesNumber")]
	private static extern int SakashoInquiryGetInquiryResponsesNumber(int callbackId, string json);

	/// <summary>
	/// Counts the replies to this player's inquiries that match searchQuery; the answer holds
	/// "num_replies".
	/// </summary>
	public static SakashoAPICallContext GetInquiryResponsesNumber(string searchQuery, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		if (searchQuery != null) {
			hashtable["searchQuery"] = searchQuery;
		}
		return new SakashoAPICallContext(Call(SakashoInquiryGetInquiryResponsesNumber, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}
}
