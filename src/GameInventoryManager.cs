/*
 * Extends the base inventory manager with game rules over named inventories. Requirement lists are
 * checked, priced and deducted through base transactions, and any shortfall is bought with the
 * hard-cost currency. Items can be sold for a soft-currency payout, and game flags and a progress
 * counter are stored as item counts. A one-time, flag-staged cleanup repairs saved inventory
 * state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameInventoryManager : SVInventoryManager
{
	public const string DoobersInventoryName = "doobers";
	public const string ItemsInventoryName = "items";
	public const string FlagsInventoryName = "flags";

	/// <summary>
	/// Null when the base singleton is not a GameInventoryManager.
	/// </summary>
	public static new GameInventoryManager Instance { get { return SVInventoryManager.Instance as GameInventoryManager; } }

	public static string Currency { get { return Instance.CurrencyInventoryName; } }
	public static string Doobers { get { return DoobersInventoryName; } }
	public static string Items { get { return ItemsInventoryName; } }
	public static string Flags { get { return FlagsInventoryName; } }

	public bool DeductRequirements(IEnumerable<KeyValuePair<string, int>> requirement, string inventoryName, string reason)
	{
		// Discards the crown cost for callers that do not need it.
		int dummy = 0;
		return DeductRequirements (requirement, inventoryName, reason, ref dummy);
	}

	public bool DeductRequirements(IEnumerable<KeyValuePair<string, int>> requirement, string inventoryName, string reason, ref int crownCost, Dictionary<string, int> resourcesPurchased = null)
	{
		return BeginDeductRequirements (requirement, inventoryName, reason, ref crownCost, resourcesPurchased).Commit ();
	}
	
	/// <summary>
	/// Builds but does not commit the transaction, so the caller must call Commit. When an item is
	/// short, whatever is held is removed and only the shortfall is priced. For example, needing 5
	/// with 2 held removes 2 and adds GetItemCost(id, 3) to the debit. A duplicate key in
	/// requirement, or one already present in resourcesPurchased, makes Dictionary.Add throw.
	/// </summary>
	public SVTransaction BeginDeductRequirements(IEnumerable<KeyValuePair<string, int>> requirement, string inventoryName, string reason, ref int crownCost, Dictionary<string, int> resourcesPurchased = null)
	{
		int cost = 0;
		ItemManager itemManager = ItemManager.Instance;
		Dictionary<string, int> toRemove = new Dictionary<string, int>();
		if (requirement != null)
			foreach (var reqKV in requirement)
			{
				var reqId = reqKV.Key;
				var reqCount = reqKV.Value;
				var count = GetCount (inventoryName, reqId);
				if (count < reqCount) {
					if (count > 0) {
						toRemove.Add (reqId, count);
					}
					int amountToBuy = Mathf.Max (reqCount - count, 0);
					cost += itemManager.GetItemCost (reqId, amountToBuy);
					if (resourcesPurchased != null)
						resourcesPurchased.Add (reqId, amountToBuy);
				} else if (reqCount > 0) {
					toRemove.Add (reqId, reqCount);
				}
			}
		
		string buyCurrency = (string)SVProtoDatabase.GetSetting("HardCostCurrency");
		crownCost = cost;
		// The reason is retagged only when something is bought, keeping any suffix from the first
		// slash on: "build/house" becomes "buythrough_resources/house", and "build" becomes
		// "buythrough_resources".
		if (cost > 0 && reason != null) {
			int idx = reason.IndexOf ("/");
			if (idx != -1)
				reason = "buythrough_resources" + reason.Substring (idx);
			else
				reason = "buythrough_resources";
		}
		return BeginTransaction(reason)
				.RemoveAll(inventoryName, toRemove)
				.Debit(buyCurrency, cost);
	}

	/// <summary>
	/// Sells at most what is held, so having 3 of an item, asking to sell 5 and a sellPrice of 10
	/// removes 3 and earns 30. The payout is only returned as a batch keyed by the soft-cost
	/// currency and is not added to any inventory here. With testOnly set, nothing is removed.
	/// </summary>
	public int SellItems(IEnumerable<KeyValuePair<string, int>> itemsToSell, string fromInventory, string reason, bool testOnly, out DooberBatch doobers)
	{
		int totalSale = 0;
		var itemManager = ItemManager.Instance;
		Dictionary<string, int> toRemove = new Dictionary<string, int>();
		if (itemsToSell != null)
		{
			foreach (var itemKV in itemsToSell)
			{
				var itemId = itemKV.Key;
				var itemAmount = itemKV.Value;
				var count = GetCount(fromInventory, itemId);
				if (count < itemAmount)
				{
					if (count > 0)
					{
						toRemove.Add(itemId, count);	
					}
				}
				else
				{
					toRemove.Add(itemId, itemAmount);
				}

				var protoItem = itemManager.GetItem(itemId);
				totalSale += protoItem.sellPrice * Mathf.Min(count, itemAmount);
			}
		}
		DooberBatch dooberPayment = new DooberBatch();
		dooberPayment.Doobers[(string)SVProtoDatabase.GetSetting("SoftCostCurrency")] = totalSale;
		doobers = dooberPayment;
		if (!testOnly)
		{
			Instance.BeginTransaction(reason).
				RemoveAll(fromInventory, toRemove).
				Commit();
		}
		return totalSale;
	}

	public void AddProgress(int amount = 1)
	{
		// Progress is an untracked counter held in the currency inventory.
		GetUntrackedInventoryItem(CurrencyInventoryName, "progress").Add(amount);
	}

	public void ResetProgress()
	{
		// Removes the current count, bringing progress to zero.
		GetUntrackedInventoryItem (CurrencyInventoryName, "progress").Remove (GetCount (CurrencyInventoryName, "progress"));
	}

	/// <summary>
	/// Prices shortfalls the same way BeginDeductRequirements does, but leaves the inventory
	/// untouched.
	/// </summary>
	public int GetRemainingItemsCost(IEnumerable<KeyValuePair<string, int>> requirement, string fromInventory)
	{
		int cost = 0;
		var itemManager = ItemManager.Instance;
		foreach (var reqKV in requirement)
		{
			var reqId = reqKV.Key;
			var reqCount = reqKV.Value;
			var count = GetCount(fromInventory, reqId);
			int amountToBuy = Mathf.Max(reqCount - count, 0);
			if (count < reqCount)
			{
				int itemCost = itemManager.GetItemCost(reqId, amountToBuy);
				cost += itemCost;
			}
		}
		return cost;
	}

	public bool CheckItems(IEnumerable<KeyValuePair<string, int>> requirement, string fromInventory)
	{
		// An empty requirement passes.
		foreach (var reqKV in requirement)
		{
			var reqId = reqKV.Key;
			var reqCount = reqKV.Value;
			var count = GetCount(fromInventory, reqId);
			if (count < reqCount)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Only short items appear, mapped to how many more are needed: needing 4 with 1 held gives 3,
	/// and items already held in full are absent.
	/// </summary>
	public Dictionary<string, int> GetRemainingItems(IEnumerable<KeyValuePair<string, int>> requirement, string fromInventory)
	{
		Dictionary<string, int> remaining = new Dictionary<string, int>();
		foreach (var reqKV in requirement)
		{
			var reqId = reqKV.Key;
			var reqCount = reqKV.Value;
			var count = GetCount(fromInventory, reqId);
			if (count < reqCount)
			{
				remaining[reqId] = reqCount - count;
			}
		}
		return remaining;
	}

	/// <summary>
	/// Expression callback that returns a boxed bool, and false when no manager exists yet.
	/// </summary>
	public static object isFlagSet(object[] args)
	{
		ProtoExpression.CheckArgCount("isFlagSet", args, "flagName");
		string flagName = (string)args[0];
		return Instance != null && Instance.GetFlag(flagName) > 0;
	}

	public static object getFlag(object[] args)
	{
		ProtoExpression.CheckArgCount("getFlag", args, "flagName");
		string flagName = (string)args[0];
		return (Instance != null) ? Instance.GetFlag(flagName) : 0;
	}

	public void SetFlag(string flagName, int val)
	{
		// Adjusts by the difference. A flag at 3 set to 1 gives toAdd of -2, so 2 are removed, and
		// a zero difference calls Remove(0).
		int toAdd = val - GetFlag(flagName);
		if (toAdd > 0)
			GetUntrackedInventoryItem (Flags, flagName).Add (toAdd);
		else
			GetUntrackedInventoryItem (Flags, flagName).Remove (-toAdd);
		// Only SetFlag notifies listeners and saves progress, while AddFlag and RemoveFlag change
		// the count silently.
		SVGameNotifications.RaiseFlagSet (flagName, val);
		SVGameManager.SaveGameProgress();
	}

	public void AddFlag(string flagName, int val)
	{
		GetUntrackedInventoryItem (Flags, flagName).Add (val);
	}

	public void RemoveFlag(string flagName, int val)
	{
		GetUntrackedInventoryItem( Flags, flagName ).Remove( val );
	}

	public int GetFlag(string flagName)
	{
		return GetCount(Flags, flagName);
	}

	/// <summary>
	/// Set the current value to a high water flag 
	/// </summary>
	/// <param name="highWaterFlagName">The Flag name to update with the current value if greater than the existing flag value.</param> 
	/// <param name="current">The current value to compare to</param>
	/// Note this assumes the high water flag never decreases, so if its not added to via this interface the waterline will remain high. 
	/// If this removes from an existing waterline this interface will no longer produce correct behavior
	public void HighWaterFlag(string highWaterFlagName, int current)
	{
		// Only ever raises the flag: with prev 4 and current 7 it adds 3, and with current 2 it
		// does nothing.
		int prev = GetFlag(highWaterFlagName);
		if (current > prev)
			GetUntrackedInventoryItem(Flags, highWaterFlagName).Add(current - prev);
	}

	//Set the quantity of given item only if its greater than the current value
	public void SetItemMinimumTo(string inventoryName, string itemName, int minimum)
	{
		// With 2 held and a minimum of 5, 3 are added, through a logged Add unless the item is
		// already among the untracked items.
		int cur = GetCount (inventoryName, itemName);
		if (cur < minimum){
			if (!IsItemPresentInUntrackedItems(inventoryName, itemName)){
				Add(inventoryName, itemName, minimum-cur, "setitem/minimum", true);
			}else{
				GetUntrackedInventoryItem(inventoryName, itemName).Add(minimum-cur);
			}
		}
	}

	/// <summary>
	/// Takes count of a currency from the player, where the player has it.
	/// </summary>
	public bool Debit(string currency, int count, string reason)
	{
		return BeginTransaction(reason).Debit(currency, count).Commit();
	}

	/// <summary>
	/// A copy of what an inventory holds, by item.
	/// </summary>
	public Dictionary<string, int> GetInventoryList(string inventoryName)
	{
		// Entries are copied into a new dictionary, and an unknown inventory name yields an empty
		// one.
		Dictionary<string, int> items = new Dictionary<string, int>();
		SVInventory inventory;
		if (InventoryList.TryGetValue(inventoryName, out inventory))
		{
			foreach (KeyValuePair<string, int> item in inventory.Items)
			{
				items[item.Key] = item.Value;
			}
		}
		return items;
	}

	public IEnumerable<string> GetInventoryNames()
	{
		return InventoryList.Keys;
	}

	public static void Clean()
	{
		//Ensure valid game inventory state.
		int cleanStage = Instance.GetFlag("InventoryCleanStage");
		// Each stage runs once: stage 0 cleans the flags, then the stage flag is raised and Clean
		// recurses until it reaches a stage with no case. New stages go in as cases before
		// default.
		switch (cleanStage)
		{
			case 0:
				Instance.CleanRuinFlags();
				break;
			default:
				return;
		}
		// SetFlag also saves progress, so a completed stage is kept.
		Instance.SetFlag("InventoryCleanStage", cleanStage+1);
		Clean();
	}

	private void CleanRuinFlags()
	{
		SVInventory flagsInventory;
		if (!InventoryList.TryGetValue(FlagsInventoryName, out flagsInventory))
		{
			return;
		}

		// Matching keys are gathered first, so Remove is not called while Items is being
		// enumerated.
		Dictionary<string, int> ruinFlags = new Dictionary<string, int>();
		foreach (KeyValuePair<string, int> kvp in flagsInventory.Items)
		{
			if (kvp.Key.StartsWith("adventures_"))
			{
				ruinFlags[kvp.Key] = kvp.Value;
			}
		}

		foreach (KeyValuePair<string, int> kvp in ruinFlags)
		{
			// Removes each flag's full count, zeroing every flag prefixed "adventures_".
			flagsInventory.Remove(kvp.Key, kvp.Value, "clean/ruins");
		}
	}
}
