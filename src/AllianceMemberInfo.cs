/// <summary>
/// A member of an alliance, as a friend of the player.
/// </summary>
public class AllianceMemberInfo
{
	public Friend FriendInfo { get; set; }
}
