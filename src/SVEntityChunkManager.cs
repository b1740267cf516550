/// <summary>
/// Loads the entities of the player's land in chunks; EntityLoadBalance is how many it loads at a
/// time, set from the data. The land's entities load with the player's save: AllEntitiesLoaded
/// is false from the start of the game until then.
/// </summary>
public static class SVEntityChunkManager
{
	/// <summary>Raised when the entities added to the land have all loaded.</summary>
	public static event System.Action LoadAddedEntitiesComplete;

	public static bool AllEntitiesLoaded { get; set; }

	public static void RaiseLoadAddedEntitiesComplete()
	{
		AllEntitiesLoaded = true;
		if (LoadAddedEntitiesComplete != null)
		{
			LoadAddedEntitiesComplete();
		}
	}

	public static int EntityLoadBalance { get; set; }
}
