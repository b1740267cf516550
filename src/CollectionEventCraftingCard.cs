/*
 * Shows one crafting ingredient of a collection event: its icon, a held/needed count on every
 * count label, a Filled or Unfilled mode, and the premium cost to buy the missing amount. Setup
 * reads the item and subscribes to spin-complete and resource-changed notifications, which re-read
 * the inventory. OnDestroy unsubscribes and hides any tooltip. The buy button debits premium
 * currency and adds the missing items in one transaction.
 */
using UnityEngine;
using Wellezo.Core.Util;

[RequireComponent(typeof(MultipleModeSwitcher))]
public class CollectionEventCraftingCard : MonoBehaviour {

	public UILabel[] countLabels;
	public UISprite itemSprite;
	public UILabel buyButtonCostLabel;
	public GameObject	TooltipPrefab;

	private ProtoInventoryItem _item;
	/// <summary>
	/// Missing amount, never below zero once UpdateItemCount has run; GetBuyoutCost multiplies it
	/// by the item's price.
	/// </summary>
	private int _neededAmount = 0;
	private int _itemCount = 0;
	private int _totalNeeded = 0;
	SVTooltip _tooltip = null;

	public void Setup(string itemName, int neededCount)
	{
		_item = ItemManager.Instance.GetItem(itemName);
		_totalNeeded = neededCount;

		_itemCount = GameInventoryManager.Instance.GetCount(GameInventoryManager.Currency, _item.id);
		// This difference can be negative, but UpdateItemCount just below recomputes it with a
		// floor of zero.
		_neededAmount = neededCount - _itemCount;

		UpdateItemCount();
		buyButtonCostLabel.text = this.GetBuyoutCost().ToString();
		// These subscriptions are removed in OnDestroy; removing with a new delegate works because
		// delegates compare equal by target and method.
		SVGameNotifications.SpinComplete += new SVGameNotifications.SpinCompleteHandler(this.SpinCompleteHandler);
		SVEngineNotifications.ResourceChanged += ResourceChangedCallback;
	}

	void OnDestroy()
	{
		SVGameNotifications.SpinComplete -= new SVGameNotifications.SpinCompleteHandler(this.SpinCompleteHandler);
		SVEngineNotifications.ResourceChanged -= ResourceChangedCallback;
		if (_tooltip != null)
		{
			_tooltip.Hide();
			_tooltip = null;
		}
	}

	void ResourceChangedCallback (string inventoryName, string itemName, int amount, int delta) 
	{
		UpdateItemCount();
		buyButtonCostLabel.text = this.GetBuyoutCost().ToString();
	}

	void OnPress()
	{
		ShowTooltip();
	}
	
	void SpinCompleteHandler(string featureName, string itemWon, int bucket)
	{
		UpdateItemCount();
	}

	void ShowTooltip() 
	{
		if (TooltipPrefab != null) {
			string tooltipText = _item.GetItemName() + "\n" + _item.GetHintText();
			// The tooltip is kept so OnDestroy can hide it.
			_tooltip = SVTooltip.AddTooltip(gameObject, TooltipPrefab, tooltipText);
		}
	}

	void UpdateItemCount()
	{
		if (_item != null) {
			itemSprite.atlas = SVUIManager.Instance.GetAtlasForSpriteName(_item.icon);
			itemSprite.spriteName = _item.icon;
		}

		_itemCount = GameInventoryManager.Instance.GetCount(GameInventoryManager.Currency, _item.id);

		if(_itemCount >= _totalNeeded)
		{
			gameObject.GetComponent<MultipleModeSwitcher>().SwitchModes("Filled", false);
		}
		else
		{
			gameObject.GetComponent<MultipleModeSwitcher>().SwitchModes("Unfilled", false);
		}

		foreach (UILabel countLabel in countLabels) {
			countLabel.text = _itemCount + "/" + _totalNeeded;
		}

		// Example: needing 5 with 2 held shows 2/5, Unfilled, and leaves 3 to buy; holding 7 shows
		// 7/5, Filled, and leaves 0, so the cost is 0.
		_neededAmount = Mathf.Max(0, _totalNeeded - _itemCount);
	}

	public int GetBuyoutCost()
	{
		return _item.hardCashPrice * _neededAmount;
	}

	public void OnBuyButtonClick()
	{
		int buyoutCost = GetBuyoutCost();

		string eventName = "Halloween2014";
		string currency = (string)SVProtoDatabase.GetSetting("HardCostCurrency");

		int hardcashBalance = GameInventoryManager.Instance.GetCount(GameInventoryManager.Currency, currency);

		// A short balance raises the need-more-currency notification and changes nothing.
		if (hardcashBalance < buyoutCost)
		{		
			SVEngineNotifications.RaiseNeedMorePremiumCurrency(eventName, "buyout");   
			return;                       
		}

		// If we have enough resources, do the transaction!
		SVTransaction transaction = GameInventoryManager.Instance.BeginTransaction("buythrough_resources" + "/" + eventName + "/" + _item.id);

		// The debit and the item grant are committed together; the counts are refreshed and
		// progress saved only after Commit.
		transaction.Debit(currency, buyoutCost);
		
		StatManager.Instance.TrackEconomy(-buyoutCost, currency, "outflow", eventName,
		                                  "buythrough_resource", _item.id);

		transaction.Add(GameInventoryManager.Currency, _item.id, _neededAmount);

		transaction.Commit();
		
		UpdateItemCount();
		SVGameManager.SaveGameProgress();
	}
	
}
