using System;
using System.Linq;

/// <summary>
/// A module of a timed event in which the player collects a ';'-separated list of items: its
/// progress is the share of them the player holds.
/// </summary>
public class GameEventCollectionModule : GameEventModule
{
	/// <summary>Raised when the player receives an item of a collection module.</summary>
	public static event Action<GameEvent, GameEventModule, string> OnCollectionItemReceived;

	public GameEventCollectionModule(GameEvent ev, ProtoGameEventCollectionModule module) : base(ev, module)
	{
	}

	public static float GetStaticProgress(ProtoGameEventModule module)
	{
		string[] items = ((module as ProtoGameEventCollectionModule).collectionItems ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
		if (items.Length == 0)
		{
			return 0f;
		}
		return (float)items.Count(item => GameInventoryManager.Instance.GetCount(GameInventoryManager.Currency, item.Trim()) > 0) / items.Length;
	}
}
