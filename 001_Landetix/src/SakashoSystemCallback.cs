using System.Collections.Generic;

/// <summary>
/// The callbacks of the API calls that are waiting for their answer, kept by callback id. The
/// native side posts each answer from any thread; SakashoManager hands the posted answers to
/// their callbacks on the main loop. Each pair runs once.
/// </summary>
public class SakashoSystemCallback
{
	/// <summary>Receives the answer's JSON.</summary>
	public delegate void OnSuccess(string json);

	/// <summary>Receives the error the native side or the server reported.</summary>
	public delegate void OnError(SakashoError error);

	private static readonly Dictionary<int, SakashoSystemCallback> waiting = new Dictionary<int, SakashoSystemCallback>();
	private static readonly Queue<KeyValuePair<int, KeyValuePair<bool, string>>> answers = new Queue<KeyValuePair<int, KeyValuePair<bool, string>>>();
	private static int lastCallbackId;

	private readonly OnSuccess onSuccess;
	private readonly OnError onError;

	private SakashoSystemCallback(OnSuccess onSuccess, OnError onError)
	{
		this.onSuccess = onSuccess;
		this.onError = onError;
	}

	/// <summary>
	/// Keeps the pair and returns the new callback id (from 1 up).
	/// </summary>
	public static int Register(OnSuccess onSuccess, OnError onError)
	{
		lock (waiting) {
			int callbackId = ++lastCallbackId;
			waiting[callbackId] = new SakashoSystemCallback(onSuccess, onError);
			return callbackId;
		}
	}

	/// <summary>
	/// Keeps an answer until the next DispatchAnswers; callable from any thread.
	/// </summary>
	public static void Post(int callbackId, bool isSuccess, string json)
	{
		lock (answers) {
			answers.Enqueue(new KeyValuePair<int, KeyValuePair<bool, string>>(callbackId, new KeyValuePair<bool, string>(isSuccess, json)));
		}
	}

	/// <summary>
	/// Runs the callbacks of the answers posted so far, oldest first.
	/// </summary>
	public static void DispatchAnswers()
	{
		while (true) {
			KeyValuePair<int, KeyValuePair<bool, string>> answer;
			lock (answers) {
				if (answers.Count == 0) {
					return;
				}
				answer = answers.Dequeue();
			}
			Invoke(answer.Key, answer.Value.Key, answer.Value.Value);
		}
	}

	/// <summary>
	/// Hands an answer to the pair waiting under callbackId: the JSON to onSuccess, or a
	/// SakashoError built from it to onError. An id that nothing waits on is ignored.
	/// </summary>
	private static void Invoke(int callbackId, bool isSuccess, string json)
	{
		SakashoSystemCallback callback;
		lock (waiting) {
			if (!waiting.TryGetValue(callbackId, out callback)) {
				return;
			}
			waiting.Remove(callbackId);
		}
		if (isSuccess) {
			if (callback.onSuccess != null) {
				callback.onSuccess(json);
			}
		} else if (callback.onError != null) {
			callback.onError(new SakashoError(json));
		}
	}
}
