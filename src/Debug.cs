/*
 * A global-namespace static Debug that forwards to UnityEngine.Debug, so scripts writing Debug.Log
 * without a namespace bind here. Each method carries Conditional("UNITY_EDITOR"), so its calls,
 * including the evaluation of their arguments, are dropped where that symbol is undefined. Only
 * the isDebugBuild property always forwards.
 */
using UnityEngine;

public static class Debug
{
	
	public static bool isDebugBuild {
		get {
			return UnityEngine.Debug.isDebugBuild;
		}
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void Log(object message)
	{
		UnityEngine.Debug.Log (message);
	}
	
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void Log(object message, Object context)
	{
		UnityEngine.Debug.Log (message,context);
	}
		
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void LogError (object message)
	{
		UnityEngine.Debug.LogError (message);

	}
	
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void LogError (object message, Object context)
	{
		UnityEngine.Debug.LogError (message, context);
	}
	
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void LogWarning(object message)
	{
		// ToString is called directly on the message, so a null message throws
		// NullReferenceException.
		UnityEngine.Debug.LogWarning (message.ToString ());
	}
	
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void LogWarning(object message, Object context)
	{
		UnityEngine.Debug.LogWarning (message.ToString (), context);
	}
	
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void DrawLine (Vector3 start, Vector3 end, Color color = default(Color), float duration = 0.0f, bool depthTest = true)
	{
		UnityEngine.Debug.DrawLine (start, end, color, duration, depthTest);
	}
	
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0.0f, bool depthTest = true)
	{
		UnityEngine.Debug.DrawRay (start, dir, color, duration, depthTest);
	}
	
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void Assert (bool condition)
	{
		// On failure this throws a bare Exception with no message rather than logging, and like
		// the log methods it exists only in editor builds.
		if( !condition)
			throw new System.Exception();
	}
}
