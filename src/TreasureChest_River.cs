using UnityEngine;

/// <summary>
/// The treasure chest that floats down the river while the player has gifts to accept.
/// </summary>
public static class TreasureChest_River
{
	private const string ObjectName = "TreasureChest_River";

	public static void Spawn()
	{
		if (SVSingletonBehaviour<GiftInboxManager>.Instance.AnyGiftsWithValidFriendToAccept() && GameObject.Find(ObjectName) == null)
		{
			new GameObject(ObjectName);
		}
	}

	/// <summary>
	/// Takes the chest off the river.
	/// </summary>
	public static void Reset()
	{
		GameObject chest = GameObject.Find(ObjectName);
		if (chest != null)
		{
			Object.Destroy(chest);
		}
	}
}
