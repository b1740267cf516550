using System.Collections.Generic;

/// <summary>
/// Who sent gifts to the player (a player id), the friend that is, once known, and the gifts.
/// </summary>
public class GiftSender
{
	public string playerID;
	public Friend friend;
	public List<Gift> gifts = new List<Gift>();
}
