/*
 * Tracks boost items (inventory items that have a matching boost record stored under a fixed
 * prefix plus the item id), grants each one's initial amount once the player reaches its unlock
 * level, and applies boosts to handlers by spending inventory. Start builds the item list from the
 * boost dictionary and subscribes to game-load and level-up events, and both events run the same
 * grant pass. The ids already granted are saved and restored through the user blob callbacks.
 * Static helpers filter items by a handler's boost type and support, work out how many items a use
 * costs, and check level gates.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BoostManager : SVSingletonBehaviour<BoostManager>, IUserBlobCallbacks2
{
	/// <summary>
	/// Boost records are keyed as this prefix plus the inventory item id, e.g. item "x" has boost
	/// "boost_x"; the lookups below either rebuild or strip the prefix.
	/// </summary>
	const string boostPrefix = "boost_";
	List<ProtoInventoryItem> boostItems;
	/// <summary>
	/// Ids that have already received their initial grant; GrantItem checks this list so each item
	/// is granted at most once.
	/// </summary>
	List<string> grantedItems;
	
	//
	// register with the game manager for blob access
	//
	
	public void Awake()
	{
		// Registers this component for the blob callbacks, GetBlobDataToSave and
		// RestoreFromBlobData.
		SVSingletonBehaviour<SVGameManager>.Instance.RegisterComponentForUserBlob(this);
	}

	private void Start()
	{
		// find all the data
		boostItems = new List<ProtoInventoryItem>(1);
		grantedItems = new List<string>(1);
		SODictionary<ProtoBoost> dict = SVProtoDatabase.GetSODictionaryByType<ProtoBoost>();
		foreach(string key in dict.Keys)
		{
			// Keys without the prefix are skipped, and the remainder must name an existing
			// inventory item or the boost is ignored.
			if (!key.StartsWith(boostPrefix))
				continue;
			string itemid = key.Substring(boostPrefix.Length);
			ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemid);
			if (item != null)
			{
				boostItems.Add(item);
			}
		}
		
		// listen for level up
		SVLevelManager.LevelUp += OnLevelUp;
		// Grants run after the game loads and again on every level up.
		SVEngineNotifications.GameDidLoad += OnGameDidLoad;
	}

	void OnDestroy()
	{
		SVLevelManager.LevelUp -= OnLevelUp;
		SVEngineNotifications.GameDidLoad -= OnGameDidLoad;
	}
	
	void OnGameDidLoad()
	{
		// Unsubscribes itself, so only the first load triggers a grant from this event.
		SVEngineNotifications.GameDidLoad -= OnGameDidLoad;
		GrantItems();
	}
	
	void OnLevelUp(SVLevelManager levelmanager, ProtoLevel level)
	{
		GrantItems();
	}
	
	void GrantItems()
	{
		// Nothing is granted until the global gate passes; later calls still pick up
		// earlier-unlocked items, because grantedItems, not the level, prevents repeats.
		if (!IsUnlocked)
			return;
		int playerLevel = SVSingletonBehaviour<SVLevelManager>.Instance.Level;
		for (int i = 0; i < boostItems.Count; i++)
		{
			ProtoInventoryItem item = boostItems[i];
			// At level 5, an item with levelUnlock 5 qualifies, while one with levelUnlock 6 waits
			// for a later level up.
			if (item.levelUnlock <= playerLevel)
			{
				ProtoBoost boost = GetBoost(item.id);
				if (boost != null && boost.initialGrant > 0)
				{
					GrantItem(item.id, boost.initialGrant);
				}
			}
		}
	}
	
	private void GrantItem(string item, int count)
	{
		// only grant once
		if (!grantedItems.Contains(item))
		{
			// Saving right after each grant persists the inventory change along with the updated
			// granted list.
			GameInventoryManager.Instance.Add(GameInventoryManager.Currency, item, count, "boost/levelup/"+item);
			grantedItems.Add(item);
			SVGameManager.SaveGameProgress();
		}
	}

	//
	// blob data
	//

	public Dictionary<string, object> GetBlobDataToSave()
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict["grantedItems"] = grantedItems;
		return dict;
	}

	public void RestoreFromBlobData(Dictionary<string, object> dict)
	{
		object value;
		if (dict.TryGetValue("grantedItems", out value))
		{
			// Only a List<object> is read, and any other stored shape leaves grantedItems as it
			// was; each entry is turned into a string with ToString.
			List<object> list = value as List<object>;
			if (list != null)
			{
				grantedItems = new List<string>(list.Count);
				for (int i = 0; i < list.Count; ++i)
				{
					grantedItems.Add(list[i].ToString());
				}
			}
		}
	}

	//
	// Static Accessors
	//
	
	public static ProtoBoost GetBoost(string key)
	{
		string boosttype = boostPrefix+key;
		ProtoBoost boost = SVProtoDatabase.GetDataByTypeAndId<ProtoBoost>(boosttype);
		return boost;
	}
	
	public static bool IsBoostItem(string item)
	{
		ProtoBoost boost = GetBoost(item);
		return (boost!=null);
	}
	
	//
	// static boost access
	//
	
	
	public static List<ProtoInventoryItem> GetItems()
	{
		// Returns the manager's own list rather than a copy, so callers that modify it change this
		// state.
		return Instance.boostItems;
	}

	public static List<ProtoInventoryItem> GetItems(IBoostHandler handler)
	{
		List<ProtoInventoryItem> items = new List<ProtoInventoryItem>(1);
		List<ProtoInventoryItem> boostitems = GetItems();
		for (int i = 0; i < boostitems.Count; i++)
		{
			string boostkey = boostPrefix+boostitems[i].id;
			ProtoBoost boost = SVProtoDatabase.GetDataByTypeAndId<ProtoBoost>(boostkey);
			if (boost == null || boost.ops == null)
				continue;
			for (int j = 0; j < boost.ops.Length; j++)
			{
				// An item is added once if any op matches the handler's type and is supported; the
				// break keeps it from being added twice.
				if (handler.BoostType != boost.ops[j].type)
					continue;
				if (handler.SupportsBoost(boost.ops[j]))
				{
					items.Add(boostitems[i]);
					break;
				}
			}
		}
		return items;
	}
	
	public static int GetItemsRequired(string itemid, IBoostHandler handler)
	{
		string boostkey = boostPrefix+itemid;
		ProtoBoost boost = SVProtoDatabase.GetDataByTypeAndId<ProtoBoost>(boostkey);
		if (boost == null)
			return 0;
		// Starts at 1, so a boost with no matching op still costs one item. With matching ops
		// requiring 2 and 3 the result is 3, and a missing boost gives 0.
		int result = 1;
		for (int i = 0; i < boost.ops.Length; ++i)
		{
			ProtoBoostOp op = boost.ops[i];
			if (handler.BoostType != op.type)
				continue;
			result = Math.Max(result, handler.ItemsRequired(op));
		}
		return result;
	}
	
	public static List<ProtoInventoryItem> GetAvailableItems()
	{
		List<ProtoInventoryItem> items = new List<ProtoInventoryItem>(1);
		List<ProtoInventoryItem> boostitems = GetItems();
		for (int i = 0; i < boostitems.Count; i++)
		{
			int count = GameInventoryManager.Instance.GetCount(GameInventoryManager.Currency, boostitems[i].id);
			if (count > 0)
			{
				items.Add(boostitems[i]);
			}
		}
		return items;
	}
	
	public static List<ProtoInventoryItem> GetAvailableItems(IBoostHandler handler)
	{
		List<ProtoInventoryItem> items = new List<ProtoInventoryItem>(1);
		List<ProtoInventoryItem> boostitems = GetItems(handler);
		for (int i = 0; i < boostitems.Count; i++)
		{
			int count = GameInventoryManager.Instance.GetCount(GameInventoryManager.Currency, boostitems[i].id);
			if (count > 0)
			{
				items.Add(boostitems[i]);
			}
		}
		return items;
	}
	
	public static ProtoInventoryItem GetDefaultItem(IBoostHandler handler)
	{
		List<ProtoInventoryItem> items = GetItems(handler);
		if (items.Count > 0)
			return items[0];
		return null;
	}
	
	public static ProtoInventoryItem GetProtoInventoryItem(ProtoBoost boostData)
	{
		if (boostData == null)
			return null;
		string itemid = string.Empty;
		if (boostData.id.StartsWith(boostPrefix) && boostData.id.Length > boostPrefix.Length)
		{
			itemid = boostData.id.Substring(boostPrefix.Length);
		}
		SODictionary<ProtoInventoryItem> items = SVProtoDatabase.GetSODictionaryByType<ProtoInventoryItem>();
		ProtoInventoryItem item;
		if (items.TryGetValue(itemid, out item))
		{
			return item;
		}
		return null;
	}
	
	public static string GetInventoryItemId(string id)
	{
		string itemid = string.Empty;
		// Returns an empty id for null or unprefixed ids, and for ids that are only the prefix.
		if (!string.IsNullOrEmpty(id) && id.StartsWith(boostPrefix) && id.Length > boostPrefix.Length)
		{
			itemid = id.Substring(boostPrefix.Length);
		}
		return itemid;
	}
	
	//
	// GameObject manipulation
	//
	
	public static void Apply(string itemid, IBoostHandler handler)
	{
		string boostkey = boostPrefix+itemid;
		ProtoBoost boost = SVProtoDatabase.GetDataByTypeAndId<ProtoBoost>(boostkey);
		if (boost == null)
			return;
		// The full required count must be held before any op is applied.
		int count = GetItemsRequired(itemid, handler);
		int availableCount = GameInventoryManager.Instance.GetCount(GameInventoryManager.Currency, itemid);
		if (availableCount < count)
			return;
		bool bsuccess = false;
		for (int i = 0; i < boost.ops.Length; ++i)
		{
			ProtoBoostOp op = boost.ops[i];
			if (handler.BoostType != op.type)
				continue;
			// Every supported op of the handler's type is applied, not only the first. Items are
			// debited once for all of them, and only if at least one op was applied.
			if (handler.SupportsBoost(op))
			{
				handler.ApplyBoost(op);
				bsuccess = true;
			}
		}
		if (bsuccess)
		{
			// The debit reason is built from the handler type, its location and the item id.
			GameInventoryManager.Instance.Debit(itemid, count, "boost/"+handler.BoostType.ToString()+"/"+handler.BoostLocation+"/"+itemid);
			SVGameManager.SaveGameProgress();
			SVEngineNotifications.RaiseBoostUsed(itemid);
		}
	}
	
	public static BoostInventoryDialog OpenInventory(IBoostHandler handler = null, Action<ProtoInventoryItem> onselect = null)
	{
		BoostInventoryDialog dialog = SVUIManager.Instance.OpenCustomDialog<BoostInventoryDialog>();
		// Without a handler the dialog lists every boost item, whatever the player holds.
		if (handler!=null)
			dialog.Setup(BoostManager.GetItems(handler), onselect);
		else
			dialog.Setup(BoostManager.GetItems(), onselect);
		return dialog;
	}
	
	public static int InventoryCount
	{
		get
		{
			// Sums the held counts across all boost items.
			int count = 0;
			List<ProtoInventoryItem> items = BoostManager.GetItems();
			for (int i = 0; i < items.Count; i++)
			{
				count += GameInventoryManager.Instance.GetCount(GameInventoryManager.Currency, items[i].id);
			}
			return count;
		}
		private set {}
	}

	public static int LevelGate
	{
		get {
			// The global level gate is read from settings on each access.
			return (int)SVProtoDatabase.GetSetting("BoostLevelGate");
		}
	}
	
	public static bool IsUnlocked
	{
		get {
			// Both the gift inbox unlock and the global level gate must pass.
			return (GiftInboxManager.IsUnlocked && (SVSingletonBehaviour<SVLevelManager>.Instance.Level >= LevelGate));
		}
		private set {}
	}
	
	public static bool IsBoostTypeUnlocked(BoostOpType type)
	{
		if (!IsUnlocked)
			return false;
		int levelGate = 0;
		// The per-type gate is optional; when it is absent the level gate stays 0, so only the
		// global unlock applies.
		ProtoSetting protoSetting = SVProtoDatabase.GetSetting( "BoostLevelGate_" + type.ToString() );
		if (protoSetting != null) {
			levelGate = (int)protoSetting;
		}
		return (SVSingletonBehaviour<SVLevelManager>.Instance.Level >= levelGate);
	}
}
