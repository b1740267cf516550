using System;
using System.Linq;

/// <summary>
/// A module of a timed event in which the player collects a ';'-separated list of items: its
/// progress is the share of them the player holds. It follows the items as they arrive and, once
/// the player holds them all, gives its reward once and completes.
/// </summary>
public class GameEventCollectionModule : GameEventModule
{
	/// <summary>Raised when the player receives an item of a collection module.</summary>
	public static event Action<GameEvent, GameEventModule, string> OnCollectionItemReceived;

	public GameEventCollectionModule(GameEvent ev, ProtoGameEventCollectionModule module) : base(ev, module)
	{
	}

	public override void Start()
	{
		base.Start();
		SVEngineNotifications.ResourceChanged += OnResourceChanged;
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		SVEngineNotifications.ResourceChanged -= OnResourceChanged;
	}

	private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta)
	{
		if (delta <= 0 || inventoryName != GameInventoryManager.Currency || !Items(_moduleData).Contains(itemName))
		{
			return;
		}
		if (OnCollectionItemReceived != null)
		{
			OnCollectionItemReceived(_gameEvent, this, itemName);
		}
		if (GetStaticProgress(_moduleData) == 1.0f && !IsRewarded())
		{
			GiveRewards();
			RaiseModuleCompleted(_gameEvent, this);
		}
	}

	private static string[] Items(ProtoGameEventModule module)
	{
		return ((module as ProtoGameEventCollectionModule).collectionItems ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(item => item.Trim()).ToArray();
	}

	public static float GetStaticProgress(ProtoGameEventModule module)
	{
		string[] items = Items(module);
		if (items.Length == 0)
		{
			return 0f;
		}
		return (float)items.Count(item => GameInventoryManager.Instance.GetCount(GameInventoryManager.Currency, item) > 0) / items.Length;
	}
}
