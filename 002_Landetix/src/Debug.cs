/*
 * Forwards every call unchanged to UnityEngine.Debug, so the game's log calls reach the engine's
 * console with the same severity and context object. LogInfo is written as a plain Log, with no
 * separate level of its own.
 */
using System;
using UnityEngine;

/// <summary>
/// The game's own log: the files name it as global::Debug, and it hands each message on to the
/// engine's log.
/// </summary>
public static class Debug
{
	/// <summary>
	/// Read from the engine on each access and never cached.
	/// </summary>
	public static bool isDebugBuild { get { return UnityEngine.Debug.isDebugBuild; } }

	public static void Log(object message) { UnityEngine.Debug.Log(message); }
	public static void Log(object message, UnityEngine.Object context) { UnityEngine.Debug.Log(message, context); }
	public static void LogInfo(object message) { UnityEngine.Debug.Log(message); }
	public static void LogWarning(object message) { UnityEngine.Debug.LogWarning(message); }
	public static void LogWarning(object message, UnityEngine.Object context) { UnityEngine.Debug.LogWarning(message, context); }
	public static void LogError(object message) { UnityEngine.Debug.LogError(message); }
	public static void LogError(object message, UnityEngine.Object context) { UnityEngine.Debug.LogError(message, context); }
	public static void LogException(Exception exception) { UnityEngine.Debug.LogException(exception); }
	public static void LogException(Exception exception, UnityEngine.Object context) { UnityEngine.Debug.LogException(exception, context); }

	/// <summary>
	/// A duration of 0 draws the line for a single frame; the defaults match the engine's own.
	/// </summary>
	public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true)
	{
		UnityEngine.Debug.DrawLine(start, end, color, duration, depthTest);
	}
}
