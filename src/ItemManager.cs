using System.Collections.Generic;

/// <summary>
/// The items of the game's data, and what they cost.
/// </summary>
public class ItemManager : SVSingletonBehaviour<ItemManager>
{
	/// <summary>
	/// Tells the player, with an alert of the market, of each item that the market shows now and
	/// did not show before.
	/// </summary>
	public void CheckForAndNotifyOfMarketUnlocks()
	{
		foreach (KeyValuePair<string, IProtoMarketItem> item in SVProtoDatabase.GetSODictionaryByType<IProtoMarketItem>())
		{
			string flag = item.Key + "_market_unlocked";
			if (item.Value.visibleExpression.EvaluateOrDefault(true) && GameInventoryManager.Instance.GetFlag(flag) == 0)
			{
				GameInventoryManager.Instance.SetFlag(flag, 1);
				SVAlertManager.AddAlert(item.Key, "Market");
			}
		}
	}

	public ProtoInventoryItem GetItem(string itemId)
	{
		return SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemId);
	}

	/// <summary>
	/// The premium currency it takes to buy amount of an item; an item the data does not know
	/// costs nothing.
	/// </summary>
	public int GetItemCost(string itemId, int amount)
	{
		ProtoInventoryItem item = GetItem(itemId);
		return item == null ? 0 : item.hardCashPrice * amount;
	}
}
