using UnityEngine;

/// <summary>
/// Reports to the game's log server. Here the log server is this program's console.
/// </summary>
public static class SVDebugLog
{
	/// <summary>
	/// A report that the log server keeps only a sample of.
	/// </summary>
	public static void SplunkLogSampled(string message, string category, string parameters)
	{
		DelayedSplunkLog(message, category, parameters);
	}

	public static void SplunkLog(string message, string category, string parameters)
	{
		DelayedSplunkLog(message, category, parameters);
	}

	public static void DelayedSplunkLog(string message, string category, string parameters)
	{
		Debug.Log("SplunkLog [" + category + "] " + message + " " + parameters);
	}
}
