using System.Collections.Generic;

/// <summary>
/// A gift in the player's inbox: count of an item from a sender, when it came, and when it
/// expires (0: never).
/// </summary>
public class Gift
{
	public string item;
	public int count;
	public string fromId;
	public string iconName;
	public long receivedTimestamp;
	public long expirationTimestamp;

	public Dictionary<string, object> Save()
	{
		return new Dictionary<string, object>
		{
			{ "item", item }, { "count", count }, { "from", fromId }, { "icon", iconName },
			{ "received", receivedTimestamp }, { "expires", expirationTimestamp },
		};
	}

	public static Gift Load(Dictionary<string, object> data)
	{
		Gift gift = new Gift();
		gift.item = data.GetOrDefault<string>("item", null);
		gift.count = data.GetOrDefault("count", 0);
		gift.fromId = data.GetOrDefault<string>("from", null);
		gift.iconName = data.GetOrDefault<string>("icon", null);
		gift.receivedTimestamp = data.GetOrDefault("received", 0L);
		gift.expirationTimestamp = data.GetOrDefault("expires", 0L);
		return gift;
	}
}
