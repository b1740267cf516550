/*
 * Keeps one SVInventory per name in a static dictionary that every caller shares for the life of
 * the process, and creates an inventory the first time its name is asked for.
 */
using System.Collections.Generic;

/// <summary>
/// The player's inventories by name.
/// </summary>
public static class InventoryList
{
	private static Dictionary<string, SVInventory> _inventories = new Dictionary<string, SVInventory>();

	public static IEnumerable<string> Keys
	{
		get { return _inventories.Keys; }
	}

	public static bool TryGetValue(string inventoryName, out SVInventory inventory)
	{
		return _inventories.TryGetValue(inventoryName, out inventory);
	}

	public static SVInventory GetOrCreate(string inventoryName)
	{
		SVInventory inventory;
		if (!_inventories.TryGetValue(inventoryName, out inventory))
		{
			inventory = new SVInventory(inventoryName);
			_inventories[inventoryName] = inventory;
		}
		return inventory;
	}

	/// <summary>
	/// Replaces the dictionary instead of emptying it, so a Keys sequence taken earlier still
	/// enumerates the old inventories.
	/// </summary>
	public static void Clear()
	{
		_inventories = new Dictionary<string, SVInventory>();
	}
}
