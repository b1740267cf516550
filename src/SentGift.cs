/// <summary>
/// A gift the player sent to a friend, and when.
/// </summary>
public class SentGift
{
	public string item;
	public int count;
	public long timestamp;
}
