using System.Collections.Generic;

/// <summary>
/// Changes to the player's inventories that take effect together on Commit, or not at all where
/// the player lacks any of what is taken away.
/// </summary>
public class SVTransaction
{
	private readonly SVInventoryManager _manager;
	private readonly string _reason;
	private readonly List<KeyValuePair<string, KeyValuePair<string, int>>> _removals = new List<KeyValuePair<string, KeyValuePair<string, int>>>();
	private readonly List<KeyValuePair<string, KeyValuePair<string, int>>> _additions = new List<KeyValuePair<string, KeyValuePair<string, int>>>();

	public SVTransaction(SVInventoryManager manager, string reason)
	{
		_manager = manager;
		_reason = reason;
	}

	/// <summary>
	/// Gives amount of a currency, once the removals can be made.
	/// </summary>
	public SVTransaction Credit(string currency, int amount)
	{
		return Add(_manager.CurrencyInventoryName, currency, amount);
	}

	/// <summary>
	/// Gives count of an item, once the removals can be made.
	/// </summary>
	public SVTransaction Add(string inventoryName, string itemName, int count)
	{
		_additions.Add(new KeyValuePair<string, KeyValuePair<string, int>>(inventoryName, new KeyValuePair<string, int>(itemName, count)));
		return this;
	}

	public SVTransaction RemoveAll(string inventoryName, Dictionary<string, int> items)
	{
		foreach (KeyValuePair<string, int> item in items)
		{
			_removals.Add(new KeyValuePair<string, KeyValuePair<string, int>>(inventoryName, item));
		}
		return this;
	}

	/// <summary>
	/// Takes amount of a currency from the currency inventory.
	/// </summary>
	public SVTransaction Debit(string currency, int amount)
	{
		if (amount > 0)
		{
			_removals.Add(new KeyValuePair<string, KeyValuePair<string, int>>(_manager.CurrencyInventoryName, new KeyValuePair<string, int>(currency, amount)));
		}
		return this;
	}

	public bool Commit()
	{
		Dictionary<string, int> needed = new Dictionary<string, int>();
		foreach (var removal in _removals)
		{
			string key = removal.Key + "/" + removal.Value.Key;
			int sum;
			needed.TryGetValue(key, out sum);
			needed[key] = sum + removal.Value.Value;
			if (_manager.GetCount(removal.Key, removal.Value.Key) < needed[key])
			{
				return false;
			}
		}
		foreach (var removal in _removals)
		{
			InventoryList.GetOrCreate(removal.Key).Remove(removal.Value.Key, removal.Value.Value, _reason);
		}
		foreach (var addition in _additions)
		{
			InventoryList.GetOrCreate(addition.Key).Add(addition.Value.Key, addition.Value.Value, _reason);
		}
		return true;
	}
}
