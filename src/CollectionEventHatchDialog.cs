using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The hatch of a collection event: it takes the week's recipe from the player and gives the
/// hatch's loot (an item of the collection the player lacks), and the week's bonus on the week's
/// first hatch; SpinComplete tells the event's screens.
/// </summary>
public class CollectionEventHatchDialog : SVDialog
{
	public string eventName;
	public UILabel RewardLabel;

	public void Setup()
	{
		CollectionEventManager manager = CollectionEventManager.Instance;
		ProtoCollectionEventData data = manager.GetData<ProtoCollectionEventData>(eventName);
		ProtoInventoryItem recipe = manager.GetCurrentWeekRecipe(eventName);
		if (recipe == null || !GameInventoryManager.Instance.DeductRequirements(recipe.purchaseCosts, GameInventoryManager.Currency, "collection_event/" + eventName + "/hatch"))
		{
			SVUIManager.Instance.CloseDialog(gameObject);
			return;
		}
		Dictionary<string, int> loot = SVSingletonBehaviour<LootTableManager>.Instance.RollDoobers(data.hatchLootTable, new LootParameters(manager.GetCollectedItemNames(eventName)));
		foreach (KeyValuePair<string, int> item in loot)
		{
			GameInventoryManager.Instance.Add(GameInventoryManager.Currency, item.Key, item.Value, "collection_event/" + eventName + "/hatch");
		}
		manager.AwardWeeklyBonus(eventName);
		RewardLabel.text = string.Join(", ", loot.Select(item => item.Value + " " + item.Key).ToArray());
		SVGameManager.SaveGameProgress();
		SVGameNotifications.RaiseSpinComplete(eventName, loot.Keys.FirstOrDefault(), manager.GetCurrentWeekForEvent(eventName));
	}
}
