/// <summary>
/// Base of the static wrappers over the native "sakasho" entry points. Call registers the
/// callbacks under a new callback id and hands that id and the JSON to the native function; the
/// native side answers later through SakashoManager, which runs the callbacks on the main loop.
/// </summary>
public class SakashoAPIBase
{
	/// <summary>
	/// The shape every native entry point shares: (int callbackId, string json) -&gt; int.
	/// </summary>
	public delegate int NativeFunction(int callbackId, string json);

	/// <summary>
	/// The SDK's JSON, under the short name the wrappers use. The MiniJSON plug-in's namespace of
	/// the same name would otherwise take that name in the wrappers, which live in no namespace.
	/// </summary>
	protected class MiniJSON : Sakasho.JSON.MiniJSON
	{
	}

	/// <summary>
	/// Sends one request and returns its callback id. When the native function refuses the
	/// request (a non-zero result), onError gets that result as the error code on the main loop.
	/// </summary>
	protected static int Call(NativeFunction nativeFunction, string json, SakashoSystemCallback.OnSuccess onSuccess, SakashoSystemCallback.OnError onError)
	{
		int callbackId = SakashoSystemCallback.Register(onSuccess, onError);
		int result = nativeFunction(callbackId, json ?? string.Empty);
		if (result != 0) {
			SakashoSystemCallback.Post(callbackId, false, SakashoError.Encode(0, result.ToString(), null));
		}
		return callbackId;
	}
}
