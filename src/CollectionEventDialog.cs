/*
 * Runs a collection event dialog: a grid of collected rewards, a grid of crafting cards for the
 * current week's recipe, a weekly bonus cell, the event's reward model, and countdown labels.
 * Setup must be called after the dialog is created; it loads the event data the timer coroutine
 * reads, builds every section and starts that coroutine. ShowHatch opens the hatch dialog when all
 * the recipe's ingredients are held. Otherwise it offers a buyout toaster whose callback buys the
 * missing items and then opens the hatch dialog. The timer ticks once a second, rebuilds the
 * recipe section at a week change and closes the dialog when the event ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Wellezo.Zdk.ZLocalization;

public class CollectionEventDialog : MonoBehaviour 
{
	public string eventName;
	public UILabel[] TimerLabels;
	public UILabel WeeksLabel;
	public UILabel HeroNameLabel;
	public string HatchDialogName;
	public UIButton HatchButton;
	public UIGrid RewardGrid;
	public UIGrid CraftingGrid;
	public GameObject RewardCardPrefab;
	public GameObject CraftingCardPrefab;
	public SVDialog AboutDialogPrefab;
	public HolidayProgressRewardCell WeeklyBonusCell;
	public HeroLoadNode HeroAnchor;
	public UISprite RewardSprite;

	/// <summary>
	/// Items from GetCollectedItems, in the order the reward cards are added.
	/// </summary>
	private List<IProtoItem> _cardItemNamesInOrder;
	private bool _refreshedIngredients = false;
	/// <summary>
	/// Set by Setup; UpdateTimer and GetTimestampUntilRecipeChange read weekLengthSeconds from it.
	/// </summary>
	private ProtoCollectionEventData _eventData;

	void Awake()
	{
		// The hatch button starts disabled, before Setup runs. Setup enables it only when the
		// current recipe's ingredients are all held.
		HatchButton.enabled = false;
	}

	void Start()
	{
		SVToaster.DismissAllToasters();
		// The HUD disperse tween raised on open is reset in OnDialogClosing, and toasters are
		// dismissed at both ends.
		HUDTween.RaiseTween(HUDTweenType.disperse);
		SVGameNotifications.SpinComplete += new SVGameNotifications.SpinCompleteHandler (this.SpinCompleteHandler);
	}

	void OnDestroy()
	{
		SVGameNotifications.SpinComplete -= new SVGameNotifications.SpinCompleteHandler (this.SpinCompleteHandler);
	}

	void OnDialogClosing()
	{
		SVToaster.DismissAllToasters();
		HUDTween.RaiseReset(HUDTweenType.disperse);
	}

	public void SpinCompleteHandler(string featureName, string itemWon, int bucket)
	{
		// Only spins of this dialog's event rebuild the reward grid.
		if (featureName == eventName)
		{
			SetUpRewards();
		}
	}

	public void Setup()
	{
		// The event data is loaded before SetUpTimerLabels starts the coroutine that reads it.
		_eventData = CollectionEventManager.Instance.GetData<ProtoCollectionEventData> (eventName);

		SetUpRewards ();
		SetUpRequiredIngredients();
		SetUpWeeklyBonus();
		SetUpModel();

		if (HasRequiredIngredients())
		{			
			HatchButton.enabled = true;
		}

		SetUpTimerLabels();

		if (!CollectionEventManager.Instance.HasReceivedFirstHatchIngredients(eventName))
		{
			// First visit only: the about dialog opens one second later through Invoke by method
			// name, and the first ingredients are awarded now.
			Invoke("ShowAboutDialog"	, 1.0f);	
			CollectionEventManager.Instance.AwardFirstHatchIngredients(eventName);
		}
	}

	void ShowAboutDialog()
	{
		if (AboutDialogPrefab != null)
		{
			SVUIManager.Instance.OpenDialog(AboutDialogPrefab);
		}
	}

	void SetUpTimerLabels()
	{
		// FinalWeek mode is used when the current week equals the number of weeks, otherwise
		// Normal.
		if(CollectionEventManager.Instance.GetCurrentWeekForEvent(eventName) == CollectionEventManager.Instance.GetNumberOfWeeksInEvent(eventName))
		{
			GetComponent<MultipleModeSwitcher>().SwitchModes("FinalWeek", false);
		}
		else
		{
			GetComponent<MultipleModeSwitcher>().SwitchModes("Normal", false);
		}

		StartCoroutine(UpdateTimer());

		if (WeeksLabel != null) 
		{
			WeeksLabel.text = ZLoc.T ("Dialogs", "CollectionEventTimeRemaining") + " " + SVTime.SecondsAsFormattedString((int)CollectionEventManager.Instance.GetRemainingTimeInSeconds(eventName), 3);
		}
	}

	void SetUpRewards()
	{
		_cardItemNamesInOrder = CollectionEventManager.Instance.GetCollectedItems(eventName);

		// The grid is emptied first, so repeated calls from SpinCompleteHandler replace the cards
		// instead of adding duplicates.
		UIHelper.RemoveAllChildren(RewardGrid.gameObject);

		for(int i = 0; i < _cardItemNamesInOrder.Count; i++)
		{
			GameObject newRewardCard = NGUITools.AddChild(RewardGrid.gameObject, RewardCardPrefab);
			CollectionEventRewardCard rewardCardScript = newRewardCard.GetComponent<CollectionEventRewardCard>();

			string rewardName = (_cardItemNamesInOrder[i] as ProtoData).id;
			rewardCardScript.SetupReward(rewardName, PlayerRewardCount(rewardName));
		}

		RewardGrid.Reposition();
	}

	void SetUpModel()
	{
		string modelName = CollectionEventManager.Instance.GetRewardName(eventName);

		if(!string.IsNullOrEmpty(modelName))
		{
			IProtoItem reward = SVProtoDatabase.GetDataByTypeAndId<IProtoItem>(modelName);

			if(reward != null)
			{
				// Royal rewards show the hero model with its idle animation; other rewards show
				// their icon. The name label is set in both cases.
				if(reward is ProtoRoyal && HeroAnchor != null)
				{
					HeroAnchor.SetAndShowHero((reward as ProtoRoyal).hero, "idle_01");
				}
				else if(RewardSprite != null)
				{
					UIHelper.SetIcon(reward.icon, RewardSprite);
				}

				HeroNameLabel.text = (reward as ProtoData).GetItemName();
			}
		}
	}

	int PlayerRewardCount(string rewardName)
	{
		ProtoMill mill = SVProtoDatabase.GetDataByTypeAndId<ProtoMill>(rewardName);

		// Mills are counted by the flag of their group name; any other reward by its inventory
		// count.
		if(mill != null)
		{
			return GameInventoryManager.Instance.GetFlag(mill.groupName);
		}
		else
		{
			return GameInventoryManager.Instance.GetCount(GameInventoryManager.Currency, rewardName);
		}
	}

	void SetUpRequiredIngredients()
	{
		UIHelper.RemoveAllChildren(CraftingGrid.gameObject);

		IProtoMarketItem curWeekRecipe = CollectionEventManager.Instance.GetCurrentWeekRecipe(eventName);

		// With no recipe the grid stays empty.
		if(curWeekRecipe == null) {
			return;
		}
		
		// One crafting card per purchase cost entry: the key is the item id, the value the needed
		// count.
		foreach(KeyValuePair<string, int> pair in curWeekRecipe.purchaseCosts)
		{
			string itemName = pair.Key;
			int itemCount = pair.Value;
			GameObject newCraftingCard = NGUITools.AddChild(CraftingGrid.gameObject, CraftingCardPrefab);
			CollectionEventCraftingCard craftingCardScript = newCraftingCard.GetComponent<CollectionEventCraftingCard>();
			craftingCardScript.Setup(itemName, itemCount);
		}

		CraftingGrid.Reposition();
	}

	void SetUpWeeklyBonus()
	{
		if(WeeklyBonusCell == null) {
			return;
		}

		// The completion mark is hidden first and shown again only if this week's bonus was won,
		// so a rebuild at a week change clears it.
		WeeklyBonusCell.CompletionGroup.SetActive(false);

		KeyValuePair<ProtoData, int> bonusPair = CollectionEventManager.Instance.GetWeeklyBonusItem(eventName);
		IProtoItem bonusItem = bonusPair.Key as IProtoItem;

		if(bonusItem == null) {
			return;
		}

		UIHelper.SetIcon(bonusItem.icon, WeeklyBonusCell.Icon);

		if(WeeklyBonusCell.AmountLabel != null)
		{
			// A bonus amount of 3 shows as x3.
			WeeklyBonusCell.AmountLabel.text = "x" + bonusPair.Value;
		}

		if(CollectionEventManager.Instance.HasWonCurrentWeeklyBonusItem(eventName))
		{
			WeeklyBonusCell.CompletionGroup.SetActive(true);
		}
	}

	bool HasRequiredIngredients()
	{
		if(CollectionEventManager.Instance == null)
		{
			return false;
		}

		ProtoInventoryItem curWeekRecipe = CollectionEventManager.Instance.GetCurrentWeekRecipe(eventName);

		if(curWeekRecipe == null)
		{
			return false;
		}

		return GameInventoryManager.Instance.CheckItems(curWeekRecipe.purchaseCosts, GameInventoryManager.Currency);
	}

	public void ShowHatch()
	{
		if(CollectionEventManager.Instance.GetCurrentWeekRecipe(eventName) == null) 
		{
			return;
		}

		// Missing ingredients lead to the buyout toaster instead of the hatch dialog.
		if (!HasRequiredIngredients())
		{
			ConfigureBuyout();
		}
		else
		{
			CollectionEventHatchDialog dialog = SVUIManager.Instance.OpenDialogByName(HatchDialogName).GetComponent<CollectionEventHatchDialog>();
			dialog.Setup();
		}
	}

	IEnumerator UpdateTimer()
	{
		while (true)
		{
			long remainingTime = CollectionEventManager.Instance.GetRemainingTimeInSeconds(eventName);

			// With one second or less left in the event, the dialog closes and the loop ends.
			if (remainingTime <= 1)
			{
				// close this menu
				CloseCollectionDialog();
				yield break;
			}

			foreach (var timer in TimerLabels)
			{
				if (timer != null)
				{
					timer.text = GetTimeUntilRecipeChange();
				}
			}

			if (WeeksLabel != null)
			{
				WeeksLabel.text = ZLoc.T ("Dialogs", "CollectionEventTimeRemaining") + " " +
					SVTime.SecondsAsFormattedString((int)CollectionEventManager.Instance.GetRemainingTimeInSeconds(eventName), 3);
			}

			int time = GetTimestampUntilRecipeChange();

			// Week boundary check: right as a new week starts, the remaining time equals
			// weekLengthSeconds, and at the end of a week it reaches zero, so the ingredient cards
			// and weekly bonus are rebuilt for the new recipe.
			if(time <= 0 || time >= _eventData.weekLengthSeconds) {
				// When we refresh the timer, make sure that people don't get the same goodies!
				if(!_refreshedIngredients) {
					SetUpRequiredIngredients();
					SetUpWeeklyBonus();
				}
			}

			yield return new WaitForSeconds(1.0f);
		}
	}

	string GetTimeUntilRecipeChange()
	{
		return SVTime.SecondsAsFormattedString(GetTimestampUntilRecipeChange(), 3);
	}

	int GetTimestampUntilRecipeChange() 
	{
		// Final week: seconds until the event ends.
		int timeInSeconds = Mathf.FloorToInt(CollectionEventManager.Instance.GetEventEndTime(eventName) -
			CollectionEventManager.Instance.GetCurrentTime());

		if(CollectionEventManager.Instance.GetCurrentWeekForEvent(eventName) != CollectionEventManager.Instance.GetNumberOfWeeksInEvent(eventName))
		{
			// Other weeks: seconds until the current week ends. Example: start 1000, week length
			// 100, week 3 and now 1250 give weekStart 1200 and 50 seconds left.
			long weekStart = CollectionEventManager.Instance.GetEventStartTime(eventName) + 
				(CollectionEventManager.Instance.GetCurrentWeekForEvent(eventName) - 1) * _eventData.weekLengthSeconds;
			timeInSeconds = (int)(weekStart + _eventData.weekLengthSeconds - CollectionEventManager.Instance.GetCurrentTime());
		}

		return timeInSeconds;
	}
	
	void CloseCollectionDialog()
	{
		SVUIManager.Instance.CloseDialog(gameObject);
		// Also sends CloseAboutDialog to the UI screens, for an about dialog opened from Setup.
		SVUIManager.Instance.SendMessageToUIScreens("CloseAboutDialog");
	}

	void ConfigureBuyout()
	{
		ProtoInventoryItem recipe = CollectionEventManager.Instance.GetCurrentWeekRecipe(eventName);
		int itemsCost = GameInventoryManager.Instance.GetRemainingItemsCost(recipe.purchaseCosts, GameInventoryManager.Currency);

		// If the ingredients are all held by now there is nothing to buy, so any toaster is
		// dismissed and none is shown.
		if(GameInventoryManager.Instance.CheckItems(recipe.purchaseCosts, GameInventoryManager.Currency))
		{
			SVToaster.DismissAllToasters();
			return;
		}

		string top = ZLoc.T("Dialogs", "Crafting_ToasterTop");
		string bot = ZLoc.T("Dialogs", "Crafting_ToasterBottom");

		// The toaster shows the cost of the missing items and calls ToasterBuyout when accepted.
		ToasterHelper.ShowBuyoutToaster(top, bot, itemsCost, ToasterBuyout);
	}

	void ToasterBuyoutButton(SVButtonCallDelegate dispatchingComponent)
	{
		ToasterBuyout ();
	}

	void ToasterBuyout()
	{
		ProtoInventoryItem recipe = CollectionEventManager.Instance.GetCurrentWeekRecipe(eventName);

		if(recipe == null) {
			return;
		}

		// The cost is recomputed here, so it reflects the inventory when the toaster is accepted.
		int itemsCost = GameInventoryManager.Instance.GetRemainingItemsCost(recipe.purchaseCosts, GameInventoryManager.Currency);
		string currency = (string)SVProtoDatabase.GetSetting("HardCostCurrency");
		
		int hardcashBalance = GameInventoryManager.Instance.GetCount(GameInventoryManager.Currency, currency);

		if (hardcashBalance < itemsCost)
		{
			SVEngineNotifications.RaiseNeedMorePremiumCurrency(eventName, "buyout");   
			return;                       
		}

		// If we have enough resources, do the transaction!
		Dictionary<string, int> remaining = GameInventoryManager.Instance.GetRemainingItems(recipe.purchaseCosts, GameInventoryManager.Currency);

		SVTransaction transaction = GameInventoryManager.Instance.BeginTransaction("buythrough_resources");

		foreach(KeyValuePair<string, int> remainder in remaining) 
		{
			transaction.Add (GameInventoryManager.Currency, remainder.Key, remainder.Value);
		}

		transaction.Debit(currency, itemsCost).Commit();
		StatManager.Instance.TrackEconomy(-itemsCost, currency, "outflow", eventName,
		                                  "buyout", recipe.id);

		// After the purchase the hatch dialog opens directly, as ShowHatch does when all
		// ingredients are held.
		CollectionEventHatchDialog dialog = SVUIManager.Instance.OpenDialogByName(HatchDialogName).GetComponent<CollectionEventHatchDialog>();
		dialog.Setup();
		SVGameManager.SaveGameProgress();
	}
}
