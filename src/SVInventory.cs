using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One named inventory of the player (currency, items, flags, ...): a count per item. Adding and
/// removing raise ResourceChanged; the untracked item (GetItem) changes without it.
/// </summary>
public class SVInventory
{
	private readonly Dictionary<string, SVInventoryItem> _items = new Dictionary<string, SVInventoryItem>();
	private readonly string _name;

	public SVInventory(string name)
	{
		_name = name;
	}

	public IEnumerable<KeyValuePair<string, int>> Items
	{
		get { return _items.Select(kvp => new KeyValuePair<string, int>(kvp.Key, kvp.Value.Count)).ToList(); }
	}

	public bool Contains(string itemName)
	{
		return _items.ContainsKey(itemName);
	}

	public int GetCount(string itemName)
	{
		SVInventoryItem item;
		return _items.TryGetValue(itemName, out item) ? item.Count : 0;
	}

	public SVInventoryItem GetItem(string itemName)
	{
		SVInventoryItem item;
		if (!_items.TryGetValue(itemName, out item))
		{
			item = new SVInventoryItem(0);
			_items[itemName] = item;
		}
		return item;
	}

	public void Add(string itemName, int count, string reason)
	{
		GetItem(itemName).Add(count);
		Debug.Log("Inventory: +" + count + " " + itemName + " (" + reason + ")");
		SVEngineNotifications.RaiseResourceChanged(_name, itemName, GetCount(itemName), count);
	}

	/// <summary>
	/// Takes count of the item away, or nothing where fewer are held.
	/// </summary>
	public bool Remove(string itemName, int count, string reason)
	{
		if (GetCount(itemName) < count)
		{
			return false;
		}
		GetItem(itemName).Remove(count);
		Debug.Log("Inventory: -" + count + " " + itemName + " (" + reason + ")");
		SVEngineNotifications.RaiseResourceChanged(_name, itemName, GetCount(itemName), -count);
		return true;
	}
}
