using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's analytics: counts and economy flows. Here they are logged.
/// </summary>
public class StatManager : SVSingletonBehaviour<StatManager>
{
	public void TrackCount(params object[] fields)
	{
		Debug.Log("Stat count: " + string.Join("/", fields));
	}

	public void TrackEconomy(params object[] fields)
	{
		Debug.Log("Stat economy: " + string.Join("/", fields));
	}

	/// <summary>
	/// A message between players: to whom, its kind and its fields.
	/// </summary>
	public void TrackMessage(params object[] fields)
	{
		Debug.Log("Stat message: " + string.Join("/", fields));
	}

	public void TrackMessageSendkey(string sendkey, string result, Dictionary<string, object> fields)
	{
		Debug.Log("Stat message sent: " + sendkey + "/" + result);
	}

	public void TrackMessageClickSendkey(string sendkey, Dictionary<string, object> fields)
	{
		Debug.Log("Stat message opened: " + sendkey);
	}
}
