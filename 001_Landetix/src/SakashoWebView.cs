using System.Collections;
using System.Runtime.InteropServices;

/// <summary>
/// Wrapper over the native "sakasho" entry point that gives the address of one of the server's
/// web pages (notices, inquiry, terms, ...) for this player.
/// </summary>
public class SakashoWebView : SakashoAPIBase
{
	[DllImport("sakasho", EntryPoint = "SakashoWebViewGetURL")]
	private static extern int SakashoWebViewGetURL(int callbackId, string json);

	/// <summary>
	/// Gets the "url" of the page, with the player's one-time token and the parameters in its
	/// query.
	/// </summary>
	public static SakashoAPICallContext GetURL(string page, Hashtable parameters, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["page"] = page;
		hashtable["parameters"] = parameters ?? new Hashtable();
		return new SakashoAPICallContext(Call(SakashoWebViewGetURL, MiniJSON.jsonEncode(hashtable), onSuccess, onError));
	}
}
