/*
 * Reads and changes the named inventories held in InventoryList and writes them to the player's
 * blob as a map from inventory name to item counts. Reading a count or checking for an item never
 * creates an inventory. Adding an item or fetching one does create it, and that inventory is saved
 * from then on, even when empty. Restoring replaces the whole list.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the player's inventories (InventoryList) and saves them with the player's progress.
/// </summary>
public class SVInventoryManager : SVSingletonBehaviour<SVInventoryManager>, IUserBlobCallbacks2
{
	public string CurrencyInventoryName
	{
		get { return "currency"; }
	}

	private void Awake()
	{
		// InventoryList is static and outlives this component, so it is emptied first to drop
		// inventories left from an earlier session in the same process.
		InventoryList.Clear();
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
	}

	public int GetCount(string inventoryName, string itemName)
	{
		SVInventory inventory;
		return InventoryList.TryGetValue(inventoryName, out inventory) ? inventory.GetCount(itemName) : 0;
	}

	/// <summary>
	/// Adds count of an item. ignoreLimit is for callers that have checked the vault's limit
	/// themselves; no limit is applied here.
	/// </summary>
	public void Add(string inventoryName, string itemName, int count, string reason, bool ignoreLimit = false)
	{
		InventoryList.GetOrCreate(inventoryName).Add(itemName, count, reason);
	}

	/// <summary>
	/// Gives the player amount of a currency.
	/// </summary>
	public void Credit(string currency, int amount, string reason)
	{
		Add(CurrencyInventoryName, currency, amount, reason);
	}

	public SVTransaction BeginTransaction(string reason)
	{
		return new SVTransaction(this, reason);
	}

	public SVInventoryItem GetUntrackedInventoryItem(string inventoryName, string itemName)
	{
		return InventoryList.GetOrCreate(inventoryName).GetItem(itemName);
	}

	public bool IsItemPresentInUntrackedItems(string inventoryName, string itemName)
	{
		SVInventory inventory;
		return InventoryList.TryGetValue(inventoryName, out inventory) && inventory.Contains(itemName);
	}

	public Dictionary<string, object> GetBlobDataToSave()
	{
		Dictionary<string, object> inventories = new Dictionary<string, object>();
		foreach (string inventoryName in InventoryList.Keys)
		{
			Dictionary<string, object> items = new Dictionary<string, object>();
			SVInventory inventory;
			InventoryList.TryGetValue(inventoryName, out inventory);
			foreach (KeyValuePair<string, int> item in inventory.Items)
			{
				items[item.Key] = item.Value;
			}
			inventories[inventoryName] = items;
		}
		return inventories;
	}

	public void RestoreFromBlobData(Dictionary<string, object> dict)
	{
		InventoryList.Clear();
		foreach (KeyValuePair<string, object> inventory in dict)
		{
			Dictionary<string, object> items = inventory.Value as Dictionary<string, object>;
			if (items == null)
			{
				continue;
			}
			SVInventory restored = InventoryList.GetOrCreate(inventory.Key);
			foreach (KeyValuePair<string, object> item in items)
			{
				// Counts are added to freshly created items. Convert.ToInt32 accepts any numeric
				// type, such as a long, and throws on a value outside the int range or one it
				// cannot convert. Entries that are not dictionaries were skipped above.
				restored.GetItem(item.Key).Add(System.Convert.ToInt32(item.Value));
			}
		}
	}
}
