using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// The SDK's object in the scene. CreateInstance registers the receiver of the native library's
/// answers and creates the one SakashoManager, which keeps alive across scenes and, each frame,
/// hands the answers received so far to their callbacks.
/// </summary>
public class SakashoManager : MonoBehaviour
{
	/// <summary>
	/// How the native library answers a call: the call's id, 1 for success or 0 for an error, and
	/// the answer's JSON (an error's is read by SakashoError).
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void AnswerCallback(int callbackId, int isSuccess, string json);

	[DllImport("sakasho", EntryPoint = "SakashoSystemSetAnswerCallback")]
	private static extern void SakashoSystemSetAnswerCallback(AnswerCallback callback);

	// Held here so the collector never frees the delegate the native side calls.
	private static readonly AnswerCallback receiver = (callbackId, isSuccess, json) =>
		SakashoSystemCallback.Post(callbackId, isSuccess != 0, json);

	private static SakashoManager instance;

	public static void CreateInstance()
	{
		if (instance != null) {
			return;
		}
		SakashoSystemSetAnswerCallback(receiver);
		GameObject gameObject = new GameObject("SakashoManager");
		DontDestroyOnLoad(gameObject);
		instance = gameObject.AddComponent<SakashoManager>();
	}

	private void Update()
	{
		SakashoSystemCallback.DispatchAnswers();
	}
}
