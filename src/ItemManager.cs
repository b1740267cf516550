/// <summary>
/// The items of the game's data, and what they cost.
/// </summary>
public class ItemManager : SVSingletonBehaviour<ItemManager>
{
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
