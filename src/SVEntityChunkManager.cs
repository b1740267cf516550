/// <summary>
/// Loads the entities of the player's land in chunks; EntityLoadBalance is how many it loads at a
/// time, set from the data.
/// </summary>
public static class SVEntityChunkManager
{
	public static int EntityLoadBalance { get; set; }
}
