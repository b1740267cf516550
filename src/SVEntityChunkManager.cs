/// <summary>
/// Loads the entities of the player's land in chunks; EntityLoadBalance is how many it loads at a
/// time, set from the data.
/// </summary>
public static class SVEntityChunkManager
{
	/// <summary>Raised when the entities added to the land have all loaded.</summary>
	public static event System.Action LoadAddedEntitiesComplete;

	public static int EntityLoadBalance { get; set; }
}
