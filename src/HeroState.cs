/// <summary>
/// What a hero is doing: waiting at the castle (dormant), away exploring a ruin (busy), or done
/// (expired, or sad when it failed).
/// </summary>
public enum HeroState
{
	DORMANT,
	BUSY,
	EXPIRED,
	SAD
}
