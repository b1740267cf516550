using UnityEngine;

/// <summary>
/// A reward that flies from where it was earned ("doober"): how long it waits, whether it
/// scatters over the land, and the colour of its amount.
/// </summary>
public class SVDoober : MonoBehaviour
{
	public float PauseTime;
	public bool DisperseOnMap = true;
	public Color TextColor;

	/// <summary>Raised when a doober of the item drops, is collected, and reaches the HUD.</summary>
	public static event System.Action<string> DooberDropped;

	public static event System.Action<string> DooberCollected;

	public static event System.Action<string> DooberToHUDTweenComplete;

	public static void RaiseDooberDropped(string itemId)
	{
		if (DooberDropped != null)
		{
			DooberDropped(itemId);
		}
	}

	public static void RaiseDooberCollected(string itemId)
	{
		if (DooberCollected != null)
		{
			DooberCollected(itemId);
		}
	}

	public static void RaiseDooberToHUDTweenComplete(string itemId)
	{
		if (DooberToHUDTweenComplete != null)
		{
			DooberToHUDTweenComplete(itemId);
		}
	}
}
