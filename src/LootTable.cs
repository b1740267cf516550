using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A loot table of the data, rolled. A roll gives every fixed drop, and each random drop that
/// comes: one with an algorithm (a DeckOfCards for a deckSize) at the algorithm's probability,
/// any other at its DropRate. The random numbers of the next roll are drawn ahead, so a peek
/// gives what the next roll gives; dequeuing the roll takes them, and moves the algorithms on.
/// Forbidden items never drop at random.
/// </summary>
public class LootTable
{
	private static readonly Random _random = new Random();

	private readonly ProtoLootTable _data;
	private readonly Dictionary<ProtoRandomLootInfo, ILootAlgorithm> _algorithms = new Dictionary<ProtoRandomLootInfo, ILootAlgorithm>();
	private double[] _nextRoll;

	public LootTable(ProtoLootTable data)
	{
		_data = data;
		foreach (ProtoRandomLootInfo drop in data.randomDrops)
		{
			if (drop.deckSize > 0)
			{
				_algorithms[drop] = new DeckOfCards(drop.deckSize, true);
			}
		}
	}

	private static bool IsForbidden(string item, ILootParameters lparams)
	{
		return lparams != null && lparams.ForbiddenItems != null && lparams.ForbiddenItems.Contains(item);
	}

	private float ChanceOf(ProtoRandomLootInfo drop)
	{
		ILootAlgorithm algorithm;
		return _algorithms.TryGetValue(drop, out algorithm) ? algorithm.Probability() : drop.DropRate;
	}

	private List<ProtoFixedLootInfo> Roll(ILootParameters lparams)
	{
		if (_nextRoll == null)
		{
			_nextRoll = _data.randomDrops.Select(d => _random.NextDouble()).ToArray();
		}
		List<ProtoFixedLootInfo> result = new List<ProtoFixedLootInfo>(_data.fixedDrops);
		for (int i = 0; i < _data.randomDrops.Length; i++)
		{
			ProtoRandomLootInfo drop = _data.randomDrops[i];
			if (!IsForbidden(drop.item, lparams) && _nextRoll[i] < ChanceOf(drop))
			{
				result.Add(drop);
			}
		}
		return result;
	}

	public IEnumerable<ProtoFixedLootInfo> PeekRandomRoll(ILootParameters lparams)
	{
		return Roll(lparams);
	}

	public IEnumerable<ProtoFixedLootInfo> DequeueRandomRoll(ILootParameters lparams)
	{
		List<ProtoFixedLootInfo> result = Roll(lparams);
		foreach (KeyValuePair<ProtoRandomLootInfo, ILootAlgorithm> algorithm in _algorithms)
		{
			if (result.Contains(algorithm.Key))
			{
				algorithm.Value.Hit();
			}
			else
			{
				algorithm.Value.Miss();
			}
		}
		_nextRoll = null;
		return result;
	}

	/// <summary>
	/// Every item the table can give, forbidden or not, with its amount; the drops at a 0% rate
	/// only for the UI.
	/// </summary>
	public Dictionary<string, int> GetPotentialRewards(ILootParameters lparams)
	{
		bool isUI = lparams != null && lparams.IsUI;
		Dictionary<string, int> rewards = new Dictionary<string, int>();
		foreach (ProtoFixedLootInfo drop in _data.fixedDrops.Concat(_data.randomDrops.Where(d => isUI || d.DropRate > 0 || d.deckSize > 0)))
		{
			rewards.AddWith(drop.item, drop.GetAmount());
		}
		return rewards;
	}

	public Dictionary<string, int> GetFixedLoot()
	{
		Dictionary<string, int> loot = new Dictionary<string, int>();
		foreach (ProtoFixedLootInfo drop in _data.fixedDrops)
		{
			loot.AddWith(drop.item, drop.GetAmount());
		}
		return loot;
	}

	/// <summary>
	/// The chance that an item comes on a roll: 1 for a fixed drop, else the rates of its random
	/// drops added up, a deck drop's rate being one in its deckSize.
	/// </summary>
	public float GetDropRate(string itemName, ILootParameters lparams)
	{
		if (IsForbidden(itemName, lparams))
		{
			return 0f;
		}
		if (_data.fixedDrops.Any(d => d.item == itemName))
		{
			return 1f;
		}
		return _data.randomDrops.Where(d => d.item == itemName).Sum(d => d.deckSize > 0 ? 1f / d.deckSize : d.DropRate);
	}

	public ILootAlgorithm GetAlgorithm(string itemName)
	{
		return _algorithms.Where(a => a.Key.item == itemName).Select(a => a.Value).FirstOrDefault();
	}

	/// <summary>
	/// The table was used (Hit) or passed over (Miss) by a technique: its algorithms move on.
	/// </summary>
	public void Hit(ILootParameters lparams)
	{
		foreach (ILootAlgorithm algorithm in _algorithms.Values)
		{
			algorithm.Hit();
		}
	}

	public void Miss(ILootParameters lparams)
	{
		foreach (ILootAlgorithm algorithm in _algorithms.Values)
		{
			algorithm.Miss();
		}
	}

	/// <summary>
	/// The algorithms' state, by the index of their drop in the table.
	/// </summary>
	public Dictionary<string, object> GetBlobDataToSave()
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		for (int i = 0; i < _data.randomDrops.Length; i++)
		{
			ILootAlgorithm algorithm;
			if (_algorithms.TryGetValue(_data.randomDrops[i], out algorithm) && algorithm.BlobString != null)
			{
				data[i.ToString()] = algorithm.BlobString;
			}
		}
		return data;
	}

	public void RestoreFromBlobData(Dictionary<string, object> data)
	{
		for (int i = 0; i < _data.randomDrops.Length; i++)
		{
			ILootAlgorithm algorithm;
			string blob = data.GetOrDefault<string>(i.ToString(), null);
			if (blob != null && _algorithms.TryGetValue(_data.randomDrops[i], out algorithm))
			{
				algorithm.BlobString = blob;
			}
		}
	}
}
