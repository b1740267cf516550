/*
 * Finds loot tables and their rolling techniques by name, builds each from SVProtoDatabase on
 * first use and caches it, and passes every loot query to the technique found for that name. A
 * name with neither a technique entry nor a table entry gives an empty result, 0 or null, and
 * never an error. Only techniques and tables already cached are saved, each under its name and
 * only when it has state. Restoring looks the names up again, so a name must still exist in the
 * data for its state to come back.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's loot tables and the techniques that roll them. A name is either a technique of the
/// data (ProtoLootTableTechnique), which rolls the tables it names, or a plain loot table, rolled
/// by the default technique. The techniques' and tables' state goes into the player's save.
/// </summary>
public class LootTableManager : SVSingletonBehaviour<LootTableManager>, IUserBlobCallbacks2
{
	private const string TreasureChestPrefab = "Entities/TreasureChest";

	private readonly Dictionary<string, LootTable> _tables = new Dictionary<string, LootTable>();
	private readonly Dictionary<string, LootTableTechnique> _techniques = new Dictionary<string, LootTableTechnique>();

	private void Awake()
	{
		// Registers this component with SVGameManager so that GetBlobDataToSave and
		// RestoreFromBlobData below take part in the user blob.
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
	}

	public LootTable GetTable(string lootTableName)
	{
		LootTable table;
		if (!_tables.TryGetValue(lootTableName, out table))
		{
			ProtoLootTable data = SVProtoDatabase.GetDataByTypeAndId<ProtoLootTable>(lootTableName);
			// A missing table is not cached, so each later call for that name queries the database
			// again.
			if (data == null)
			{
				return null;
			}
			table = new LootTable(data);
			_tables[lootTableName] = table;
		}
		return table;
	}

	public LootTableTechnique GetTechnique(string lootTableName)
	{
		LootTableTechnique technique;
		if (!_techniques.TryGetValue(lootTableName, out technique))
		{
			ProtoLootTableTechnique data = SVProtoDatabase.GetDataByTypeAndId<ProtoLootTableTechnique>(lootTableName);
			// A technique entry wins over a table of the same name. Only when there is no
			// technique entry does the name fall back to the default technique, and only if a
			// table of that name exists. That GetTable check also caches the table, so the table
			// is saved with the rest.
			if (data != null)
			{
				technique = LootTableTechnique.Create(data);
			}
			else if (GetTable(lootTableName) != null)
			{
				technique = LootTableTechnique.Default;
			}
			else
			{
				// Unknown names are not cached, so they are looked up again on every call.
				return null;
			}
			_techniques[lootTableName] = technique;
		}
		return technique;
	}

	public Dictionary<string, int> PeekDoobers(string lootTableName, ILootParameters lparams)
	{
		LootTableTechnique technique = GetTechnique(lootTableName);
		return technique == null ? new Dictionary<string, int>() : technique.PeekDoobers(lootTableName, lparams);
	}

	public Dictionary<string, int> RollDoobers(string lootTableName, ILootParameters lparams)
	{
		LootTableTechnique technique = GetTechnique(lootTableName);
		return technique == null ? new Dictionary<string, int>() : technique.RollDoobers(lootTableName, lparams);
	}

	/// <summary>
	/// A treasure chest at position that holds a roll of the loot table.
	/// </summary>
	public TreasureChestController SpawnTreasureChestAt(string lootTableName, Vector3 position)
	{
		// When the prefab fails to load, the method returns before any roll is made.
		GameObject prefab = SVAssetManager.Load<GameObject>(TreasureChestPrefab);
		if (prefab == null)
		{
			return null;
		}
		TreasureChestController chest = (Object.Instantiate(prefab) as GameObject).GetComponent<TreasureChestController>();
		// The roll gets no loot parameters. Each rolled item becomes a currency entry of the chest
		// and replaces any amount the prefab already held under that key.
		foreach (KeyValuePair<string, int> drop in RollDoobers(lootTableName, null))
		{
			chest.currency[drop.Key] = drop.Value;
		}
		chest.PopFromLocation(position, Vector3.zero);
		return chest;
	}

	public Dictionary<string, int> GetPotentialRewards(string lootTableName, ILootParameters lparams)
	{
		LootTableTechnique technique = GetTechnique(lootTableName);
		return technique == null ? new Dictionary<string, int>() : technique.GetPotentialRewards(lootTableName, lparams);
	}

	public Dictionary<string, int> GetFixedLoot(ProtoLootTable lootTable)
	{
		// Reads lootTable.id, so a null table throws here; the name path then chooses the
		// technique.
		return GetFixedLoot(lootTable.id);
	}

	public Dictionary<string, int> GetFixedLoot(string lootTableName)
	{
		LootTableTechnique technique = GetTechnique(lootTableName);
		return technique == null ? new Dictionary<string, int>() : technique.GetFixedLoot(lootTableName);
	}

	public float GetDropRate(string lootTableName, string itemName, ILootParameters lparams)
	{
		LootTableTechnique technique = GetTechnique(lootTableName);
		return technique == null ? 0f : technique.GetDropRate(lootTableName, itemName, lparams);
	}

	public ILootAlgorithm GetAlgorithm(string lootTableName, string itemName)
	{
		LootTableTechnique technique = GetTechnique(lootTableName);
		return technique == null ? null : technique.GetAlgorithm(lootTableName, itemName);
	}

	public Dictionary<string, object> GetBlobDataToSave()
	{
		Dictionary<string, object> techniques = new Dictionary<string, object>();
		foreach (KeyValuePair<string, LootTableTechnique> technique in _techniques)
		{
			// A technique with nothing to save returns null and is left out.
			Dictionary<string, object> data = technique.Value.GetBlobDataToSave();
			if (data != null)
			{
				techniques[technique.Key] = data;
			}
		}
		Dictionary<string, object> tables = new Dictionary<string, object>();
		foreach (KeyValuePair<string, LootTable> table in _tables)
		{
			Dictionary<string, object> data = table.Value.GetBlobDataToSave();
			// Tables whose blob is empty are left out, so "tables" holds only tables with saved
			// state.
			if (data.Count > 0)
			{
				tables[table.Key] = data;
			}
		}
		Dictionary<string, object> blob = new Dictionary<string, object>();
		// Both keys are always written, even when their dictionaries are empty.
		blob["techniques"] = techniques;
		blob["tables"] = tables;
		return blob;
	}

	public void RestoreFromBlobData(Dictionary<string, object> dict)
	{
		foreach (KeyValuePair<string, object> saved in dict.GetOrDefault("techniques", new Dictionary<string, object>()))
		{
			// Looking up a saved name creates and caches its technique again. A name no longer in
			// the data gives null, and its saved state is dropped; a value that is not a
			// dictionary is skipped too.
			LootTableTechnique technique = GetTechnique(saved.Key);
			Dictionary<string, object> data = saved.Value as Dictionary<string, object>;
			if (technique != null && data != null)
			{
				technique.RestoreFromBlobData(data);
			}
		}
		foreach (KeyValuePair<string, object> saved in dict.GetOrDefault("tables", new Dictionary<string, object>()))
		{
			// Tables are restored after techniques. A plain table whose name fell back to the
			// default technique above is already cached by then, because GetTechnique created it.
			LootTable table = GetTable(saved.Key);
			Dictionary<string, object> data = saved.Value as Dictionary<string, object>;
			if (table != null && data != null)
			{
				table.RestoreFromBlobData(data);
			}
		}
	}
}
