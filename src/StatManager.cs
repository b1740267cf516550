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
}
