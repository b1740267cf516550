using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Wellezo.Zdk.ZLocalization;

/// <summary>
/// Mercenaries are consumable items which, when purchased, replace the player's default hero as well as the
/// hero's skills as long as the expiration time is not met. 
/// </summary>
public partial class MercenaryManager : SVSingletonBehaviour<MercenaryManager>, IUserBlobCallbacks2
{
	/// <summary>
	/// Raised once per entry removed by ExpireMercenaries, with the consumable item id; this
	/// manager also listens to it to show the expiry dialog and refresh hero visibility.
	/// </summary>
	public delegate void MercenaryExpiredHandler(string consumableItemName);
	public static event MercenaryExpiredHandler MercenaryExpired;
	public static void RaiseMercenaryExpired(string consumableItemName)
	{
		if(MercenaryExpired != null) { MercenaryExpired(consumableItemName); }
	}
	
    /// <summary>
    /// Raised with the consumable item id after a successful DoHireHero; this manager listens to it
    /// to bump the persisted hire count.
    /// </summary>
    public delegate void MercenaryHiredHandler(string consumableItemName);
    public static event MercenaryHiredHandler MercenaryHired;
    public static void RaiseMercenaryHired(string consumableItemName)
    {
        if (MercenaryHired != null) { MercenaryHired(consumableItemName); }
    }

	// How often mercenaries check for expired status
	const float UPDATE_FREQUENCY_SECONDS = 3;

	/// <summary>
	/// Every ProtoConsumableItem in the proto database, cached in Start; lookups below scan this
	/// list linearly.
	/// </summary>
	private List<ProtoConsumableItem> _mercenaries;
	/// <summary>
	/// Active hires, persisted in the user blob. Restore may run before Start, so Start only
	/// creates the list when the blob left it null.
	/// </summary>
	private List<MercenaryData> _hiredMercenaries;
	/// <summary>
	/// Lifetime hire counts keyed by consumable item id; these are never decremented on expiry, so
	/// GetMercenaryHireCount can gate repeat purchases.
	/// </summary>
	private SODictionary<int> _mercenaryHireCount;
	/// <summary>
	/// Scratch list filled during the expiry scan and cleared after removal, so the hired list is
	/// never modified while it is being enumerated.
	/// </summary>
	private List<MercenaryData> _expiringMercenaries;
	/// <summary>
	/// Guards against opening a second confirmation dialog; it is reset when the dialog closes or
	/// when HireHero runs.
	/// </summary>
	private bool _isShowingConfirmation;
	/// <summary>
	/// The entry the open confirmation dialog will hire; it is resolved through GetDataByHeroName,
	/// so it is the first visible entry for that hero.
	/// </summary>
	private ProtoConsumableItem _heroToConfirm;

	public void Awake()
	{
        // Expression functions are registered in Awake, before any visibleExpression is evaluated
        // in Start.
        ProtoExpressionInit();		
	}
	
	// Use this for initialization
	public void Start ()
	{
		// Cache the array from protodatabase
		_mercenaries = new List<ProtoConsumableItem>(SVProtoDatabase.GetSODictionaryByType<ProtoConsumableItem>(true).Values);

		// Ensure the list is not null, if there is no saved blob data
		if(_hiredMercenaries == null)
		{
			// Only created when null, so a list filled by RestoreFromBlobData before Start is
			// kept.
			_hiredMercenaries = new List<MercenaryData>(0);
		}

		// Ensure the expiring mercenaries list is not null, this is used to track and remove mercenaries at once when multiple expire
		if(_expiringMercenaries == null)
		{
			_expiringMercenaries = new List<MercenaryData>(0);
		}

		// Same rule as the lists above: a restored count dictionary must not be replaced.
		if(_mercenaryHireCount == null)
		{
			_mercenaryHireCount = new SODictionary<int>();
		}

		// Register this component with the GameManger for blob data callbacks
		SVSingletonBehaviour<SVGameManager>.Instance.RegisterComponentForUserBlob(this);
		// Add listeners
		SVEntityChunkManager.LoadAddedEntitiesComplete += OnEntitiesLoaded;
		// Each event below can change which entries are visible, so each one re-runs registration.
		GameEvent.OnGameEventRestored += OnGameEventChanged;
		GameEvent.OnGameEventStarted += OnGameEventChanged;
		GameEvent.OnGameEventEnded += OnGameEventChanged;
		GameEventCollectionModule.OnCollectionItemReceived += OnCollectionItemReceived;
		SVEngineNotifications.QuestTaskCompleteEvent += OnQuestTaskComplete;
        // The manager subscribes to its own static events, so the hire-count and expiry handling
        // also runs when other code raises them.
        MercenaryManager.MercenaryHired += OnMercenaryHired;            
		MercenaryManager.MercenaryExpired += OnMercenaryExpired;


		// Try and register mercenaries, just in case they were unlocked during login
		RegisterMercenariesWithHeroManager();
		// If the chunks have already loaded, register now
		if(SVEntityChunkManager.AllEntitiesLoaded)
		{
			// Covers the case where chunk loading finished before Start subscribed, so the event
			// will not fire again.
			OnEntitiesLoaded();
		}
	}
	
	// Use this for cleanup
	public void OnDestroy()
	{
        // Remove listeners
        SVEntityChunkManager.LoadAddedEntitiesComplete -= OnEntitiesLoaded;
		// Static events hold a reference to this instance; each += in Start needs a matching -=
		// here, or the handlers outlive the object.
		GameEvent.OnGameEventRestored -= OnGameEventChanged;
		GameEvent.OnGameEventStarted -= OnGameEventChanged;
		GameEvent.OnGameEventEnded -= OnGameEventChanged;
		SVEngineNotifications.QuestTaskCompleteEvent -= OnQuestTaskComplete;
		GameEventCollectionModule.OnCollectionItemReceived -= OnCollectionItemReceived;
		MercenaryManager.MercenaryHired -= OnMercenaryHired;
        MercenaryManager.MercenaryExpired -= OnMercenaryExpired;
    }

    public List<ProtoConsumableItem> Mercenaries
    {
        get { return _mercenaries; }
        private set { _mercenaries = value; }
    }
	
	#region Event Callbacks
	
	// Called when the chunks are done loading, else on a delay if already loaded
	protected void OnEntitiesLoaded()
	{
		// Register mercenaries, waiting a bit
		Invoke("RegisterMercenariesWithHeroManager", 0.1f);
		// Start checking for expired mercenaries
		SVProcess.Execute(this, DoUpdate());
	}

	// Called when any gameevent becomes active or inactive
	protected void OnGameEventChanged(GameEvent ev)
	{
		// Update registered mercenaries
		RegisterMercenariesWithHeroManager();
	}

	// Called when a quest task is completed
	protected void OnQuestTaskComplete(ProtoQuest quest, ProtoQuestTask task)
	{
		// Update registered mercenaries
		RegisterMercenariesWithHeroManager();
	}

	// Called when any item is awarded from a game event collection
	protected void OnCollectionItemReceived(GameEvent ev, GameEventModule module, string itemName)
	{
		// Update registered mercenaries
		RegisterMercenariesWithHeroManager();
	}
	
	/// <summary>
	/// The count is kept per consumable item id, not per hero name, so two entries for the same
	/// hero are counted separately.
	/// </summary>
	protected void OnMercenaryHired(string consumableItemName)
    {
        if (!_mercenaryHireCount.ContainsKey(consumableItemName))
		{
			_mercenaryHireCount.Add(consumableItemName, 0);
		}

		// The dictionary is saved with the blob, so the increment persists with the next save,
		// which DoHireHero triggers right after raising the event.
		_mercenaryHireCount[consumableItemName]++;
    }

	/// <summary>
	/// Shows the expiration dialog and re-runs RegisterMercenariesWithHeroManager so the
	/// hero visibility is updated
	/// </summary>
	/// <param name="consumableItemName">The consumable item that is expired (marketing name)</param>
	protected void OnMercenaryExpired(string consumableItemName)
	{
        // hook up the locs for all consumable items to eventName_mercenaryExpired format.
		string title = ZLoc.T("Dialogs", "Mercenary_Expired_Title");
		// The body key is built from the consumable item id, so every mercenary needs its own
		// localization entry.
		string body = ZLoc.T("Dialogs", "Mercenary_Expired_" + consumableItemName);
		string button = ZLoc.T("Dialogs", "Mercenary_Expired_Button");

		SVGenericMultifunctionDialog dialog = SVGenericMultifunctionDialog.Open(title, body, new string[] { button });
		dialog.DismissOnAnyButton = true;

		// Re-registering sets the expired hero's visibility to false through MoveOrSpawnMercenary.
		RegisterMercenariesWithHeroManager();
	}
	
	#endregion // Event Callbacks
											


	#region Update (Consumable Checker/Ticker)
	
	/// <summary>
	/// Checks for expired mercenaries and removes them after the expiration time has passed
	/// </summary>
	protected System.Collections.IEnumerator DoUpdate()
	{
		// This loop never ends on its own; it stops only with the process bound to this component.
		// Each OnEntitiesLoaded call starts another loop.
		while(true)
		{
			// Wait for our frequency
			yield return UPDATE_FREQUENCY_SECONDS;
			// Check mercenaries for expired times
			CheckAndExpireMercenaries();
		}
	}


	/// <summary>
	/// Spawn or move all visible mercenaries to the gameboard anchor.  Mercenaries 
	/// determine their own visibility based of their avaliability.  
	/// </summary>
	protected void RegisterMercenariesWithHeroManager()
	{
		// _mercenaries is filled in Start; calls made before that, including from Awake-time
		// events, would hit a null list.
		foreach(ProtoConsumableItem item in _mercenaries)
		{
			// A missing visibleExpression counts as visible, because the default is true.
			if (item != null && item.visibleExpression.EvaluateOrDefault<bool>(true))
			{
				// The entry is looked up again by hero name, so the visibility check is repeated
				// there and the first visible entry for that hero wins.
				MoveOrSpawnMercenary(item.itemName);
			}
		}
	}

     /// <summary>
    /// Checks to see if the time has passed for a hired mercenary, putting it in queue
    /// to be removed from the expired list.  Uses a cached list when multiple mercenaries
    /// expire at once.
    /// </summary>
    private void CheckAndExpireMercenaries()
    {
        if(_hiredMercenaries != null && _hiredMercenaries.Count > 0)
        {
            bool needExpire = false; 
            foreach(MercenaryData data in _hiredMercenaries)
            {
                // An entry expires when time runs out or uses are spent. An unknown item has
                // duration 0, so it expires on the next check, 3 seconds or less. For example,
                // start 1000 with duration 600 expires at 1600 or later.
                if(data.startTimestamp + GetDuration(data.consumableItemName) <= SVTime.OverriddenCurrentUnix() || HasReachedMaxUses(data.consumableItemName))
                {
                    needExpire = true;
                    _expiringMercenaries.Add(data);
                    // The entry is only queued here; removing it inside the foreach would
                    // invalidate the enumerator.
                    continue;

                }
            }

            if(needExpire)
            {
                ExpireMercenaries();
            }
        }
    }
    #endregion

    #region Use Mercenary

    public void UseMercenary(string heroID)
    {
        // Looks up by hero name; if that hero has several hires, only the first matching entry is
        // counted.
        if (IsHeroHired(heroID))
        {
            MercenaryData data = GetMercenaryDataByHeroName(heroID);
            if (data != null)
            {
                data.Use();
            }
        }
    }
    #endregion
        
    #region Expired Mercenaries

    /// <summary>
    /// Removes expired mercenaries from the player's hired mercenaries list
    /// </summary>
    private void ExpireMercenaries()
    {
        foreach(MercenaryData data in _expiringMercenaries)
        {
            // The Contains check skips entries that were already removed, for example by
            // DismissMercenary, so they do not raise a second expiry.
            if(_hiredMercenaries.Contains(data))
            {
                _hiredMercenaries.Remove(data);
                // Raising the event runs OnMercenaryExpired synchronously while this loop is still
                // running; handlers must not modify _expiringMercenaries.
                RaiseMercenaryExpired(data.consumableItemName);
            }
        }

        // The scratch list is cleared after the loop, so each scan starts empty.
        _expiringMercenaries.Clear();
        // Save the blobl to streamline mercenary logic
        SVGameManager.SaveGameProgress();
    }
    #endregion

    #region Market

    /// <summary>
    /// Obtains all consumable items as market items
    /// </summary>
    public List<IProtoMarketItem> GetMarketMercenaries()
    {
        // This is a new list, so callers can change it without touching the cache; every entry is
        // included, whatever its visibility.
        List<IProtoMarketItem> marketableMercenaries = new List<IProtoMarketItem>(0);
        foreach (IProtoMarketItem item in this.Mercenaries)
        {
            marketableMercenaries.Add(item);
        }

        return marketableMercenaries;
    }
    #endregion

    #region ProtoExpressions

    /// <summary>
    /// Registers three functions that can be called from visibleExpression strings.
    /// </summary>
    [ProtoExpressionMethodTableSetup]
    static void ProtoExpressionInit()
    {
        ProtoExpression.RegisterFunction("IsMercenaryHired", "'heroName'", IsMercenaryHired);
        ProtoExpression.RegisterFunction("IsConsumableItemHired", "'consumableItemName'", IsConsumableItemHired);
        ProtoExpression.RegisterFunction("GetMercenaryHireCount", "'consumableItemName'", GetMercenaryHireCount);
    }

    /// <summary>
    /// Used by server VisibleExpressions to determine when marketables are purchasable.  
    /// Example Usage: "IsMercenaryHired('orangeWarrior')"
    /// </summary>
    /// <param name="args">Takes 1 arg, the hero name as defined in the ProtoMarketableItem.ProtoMarketableHeroData HeroName</param>
    /// <returns>True if the hero is hired</returns>
    public static object IsMercenaryHired(object[] args)
    {
        ProtoExpression.CheckArgCount("IsMercenaryHired", args, "heroName");
        // Requires a live instance; the cast fails if the argument is not a string.
        return MercenaryManager.Instance.IsHeroHired((string)args[0]);
    }

    /// <summary>
    /// Used by server VisibleExpressions to determine when marketables are purchasable.  
    /// Example Usage: "IsConsumableItemHired('mercenaryItemName')"
    /// </summary>
    /// <param name="args">Takes 1 args, the consumable item marketing name</param>
    /// <returns>True if the hero is hired</returns>
    public static object IsConsumableItemHired(object[] args)
    {
        ProtoExpression.CheckArgCount("IsConsumableItemHired", args, "consumableItemName");
        return MercenaryManager.Instance.IsHired((string)args[0]);
    }

    /// <summary>
    /// Used by server visibleExpressions to determine when ProtoConsumableItems are purchasable.
    /// Example Usage: "GetMercenaryHireCount('holiday_mercenary_tri_jack_1')"
    /// </summary>
    /// <param name="args">Takes 1 arg, the consumable item marketing name</param>
    /// <returns>Returns the number of times the customer has hired the consumable item</returns>
    public static object GetMercenaryHireCount(object[] args)
    {
        ProtoExpression.CheckArgCount("GetMercenaryHireCount", args, "consumableItemName");
        return MercenaryManager.Instance.GetHireCount((string)args[0]);
    }
    #endregion

    #region Mercenary Data

    /// <summary>
    /// Obtains the mercenary's protodatabase entry, hero name identifies the prototype
    /// Note, a gameobject can be part of multiple mercenaries
    /// </summary>
    /// <param name="heroName">Name of the hero activity to get data from</param>
    /// <returns>ProtoConsumableItem</returns>
    public ProtoConsumableItem GetDataByHeroName(string heroName)
    {
        // Mercenaries can have multiple consumable item data
        IEnumerable<ProtoConsumableItem> items = _mercenaries.Where(item => item.itemName.ToLower() == heroName.ToLower());
        // We take the first visible data, servers should do this as well for event data
        foreach(ProtoConsumableItem item in items)
        {
            // Several entries can share a hero name; the first visible one is chosen, in proto
            // database order.
            if(item.visibleExpression.EvaluateOrDefault<bool>(true))
            {   
                return item;
            }
        }

        // No valid data entry, return null
        return null;
    }

    /// <summary>
    /// Obtains the mercenary's protodatabase entry, consumable item data as defined by the marketing name
    /// This is the most intuitive global way to obtain data in this manager
    /// </summary>
    /// <param name="consumableItemName">The consumable item marketing name</param>
    /// <returns></returns>
	public ProtoConsumableItem GetData(string consumableItemName)
	{
		// Null or empty names never match and return null.
		if (String.IsNullOrEmpty(consumableItemName))
		{
			return null;
		}

		string itemLower = consumableItemName.ToLower();
		int mercsLen =_mercenaries.Count;
		for(int i = 0; i < mercsLen; i++)
		{
			ProtoConsumableItem consumable = _mercenaries[i];
			// Matching ignores case, while IsHired and GetMercenaryData compare exactly.
			if(consumable != null && (consumable.id.ToLower() == itemLower))
			{
				return consumable;
			}
		}
           
        return null;
	}

    /// <summary>
    /// Checks to see if a hero is a mercenary by checking there protocachedata for 
    /// consumable items and matching heroname
    /// </summary>
    /// <param name="heroName"></param>
    /// <returns></returns>
    public bool IsConsumable(string heroName)
    {
        // This is an exact, case-sensitive match, unlike GetDataByHeroName.
        return _mercenaries.Any(x => x.itemName == heroName);
    }

    /// <summary>
    /// Returns the duration of time, in seconds, of a mercenary.  The consumable item name represents
    /// the marketing name of the mercenary.
    /// </summary>
    /// <param name="consumableItemName">The name of the mercenary to calculate duration from</param>
    /// <returns></returns>
    public int GetDuration(string consumableItemName)
    {
        ProtoConsumableItem item = GetData(consumableItemName);
        if(item == null)
        {
            // 0 means an unknown item expires on the next check.
            return 0;
        }

        return item.durationSeconds;
    }

    /// <summary>
    /// Obtains the remaining lifetime, in seconds, a mercenary has before being available
    /// Relies on engine predicted time, which is not 100% certain 
    /// </summary>
    /// <param name="heroName">Mercenary name to get data on</param>
    /// <returns></returns>
    public int GetRemainingTimeInSeconds(string heroName)
    {
        // Can't have remaining time in seconds if the hero isn't hired
        if(!IsHeroHired(heroName))
        {
            return 0;
        }

        // Get the mercenary data
        MercenaryData data = GetMercenaryDataByHeroName(heroName);
        // Get the mercenary's defined expiration time
        int duration = GetDuration(data.consumableItemName);

        // Calculate the total time of our hire
        long elapsedPlusDuration = data.startTimestamp + duration;
		// For example, start 1000 + 600 at now 1500 leaves 100; at now 1700 the result is -100,
		// clamped to 0.
		int remaining = (int)(elapsedPlusDuration - SVTime.OverriddenCurrentUnix());

        // This should never be negative, but just in case
        return Mathf.Max(0, remaining);
    }

    /// <summary>
    /// Checks whether a hero is registered as a mercenary
    /// </summary>
    /// <param name="heroName">The hero to check</param>
    /// <returns>True if hired, false if not</returns>
    public bool IsHeroHired(string heroName)
    {
        return _hiredMercenaries.Any(x => x.heroName == heroName);
    }

    /// <summary>
    /// Checks whether a consumable item, by marketing name, is hired
    /// </summary>
    /// <param name="consumableItemName">The item to check for being hired</param>
    /// <returns>True if hired</returns>
    public bool IsHired(string consumableItemName)
    {
        // Exact match on the consumable item id.
        return _hiredMercenaries.Any(x => x.consumableItemName == consumableItemName);
    }

    /// <summary>
    /// Obtains the hire count for the mercenaries
    /// </summary>
    /// <param name="consumableItemName"></param>
    /// <returns></returns>
    public int GetHireCount(string consumableItemName)
    {
        int count = 0;
        
        // TryGetValue leaves 0 when the key is missing, so an item never hired returns 0.
        _mercenaryHireCount.TryGetValue(consumableItemName, out count);
     
        return count;
    }
    /// <summary>
    /// Buys through a premium purchase
    /// </summary>
    /// <param name="itemData">The consumable item of the hero to buyout</param>
    public void HireHero(ProtoConsumableItem itemData)
    {
        _isShowingConfirmation = false;
        // The confirmation flag is reset before this early return, so a later confirmation can
        // open again.
        if (IsHeroHired(itemData.itemName)) return;

		// See if the player can afford the non premium currency requirements
		string currencyItemName = null;
		// Stops at the first cost the player cannot cover; that currency decides which dialog is
		// shown.
		foreach (var requirementPair in itemData.purchaseCosts)
		{
			int currencyCount = GameInventoryManager.Instance.GetCount(GameInventoryManager.Currency, requirementPair.Key);
			if (currencyCount < requirementPair.Value)
			{
				currencyItemName = requirementPair.Key;
				break;
			}
		}

		// If we can afford it, just purchase the hero
		if (String.IsNullOrEmpty(currencyItemName) == true)
		{
			// When every cost is affordable, the hero is hired immediately with no further prompt.
			DoHireHero(itemData);
			return;
		}

		// Used to determine if its just premium currency
		if(currencyItemName == (string) SVProtoDatabase.GetSetting("HardCostCurrency")) {
			int enableShowOut = ExperimentManager.GetExperimentVariant("castlem_endofgame_payments_onoff");
			// The out-of-currency dialog opens only for variants 0 and 1.
			if(enableShowOut < 2) {
				OutOfCurrencyDialog.Open("market", itemData.id, null);
			}
			return;
		}

		// Text fallback
		ILocalizerToken currencyTK = ZLoc.TK("Item", currencyItemName + "_name", String.Empty, 3);
		ILocalizerToken itemNameTK = ZLoc.TK("Item", itemData.itemName + "_name", String.Empty, 1);
		string title = ZLoc.T2("Dialogs", "BuyItems_Title", new object[] { "currency", currencyTK});
		string caption = ZLoc.T2("Dialogs", "BuyItems_Body", new object[] { "itemName", itemNameTK, "currency", currencyTK});

		// The pearl text is used only when the item has more than one cost.
		if (currencyItemName.StartsWith("pearl_") && itemData.purchaseCosts.Length > 1)
		{
			title = ZLoc.T2("Dialogs", "BuyPearls_Title");
			caption = ZLoc.T2("Dialogs", "BuyPearls_Body", new object[] { "itemName", itemNameTK });
		}

		// The amount shown is the premium-currency cost of the remaining shortfall; the actual
		// deduction happens in DoHireHero.
		int itemCost = GameInventoryManager.Instance.GetRemainingItemsCost(itemData.purchaseCosts, GameInventoryManager.Currency);
		BuyThroughDialog.Open(title, caption, ZLoc.T("App", "BuyEm"), itemCost.ToString(), 
			() => { DoHireHero(itemData); },
			() => { } );
	}

    /// <summary>
    /// Performs the hiring logics
    /// </summary>
    /// <param name="itemData"></param>
    private void DoHireHero(ProtoConsumableItem itemData)
    {
        string cashItemName = (string)SVProtoDatabase.GetSetting("HardCostCurrency");
        string heroName = itemData.itemName;
        int itemCost = GameInventoryManager.Instance.GetRemainingItemsCost(itemData.purchaseCosts, GameInventoryManager.Currency);
        // The premium balance is checked again at purchase time, because it may have changed while
        // the dialog was open.
        if (itemCost > GameInventoryManager.Instance.GetCount(GameInventoryManager.Currency, cashItemName))
        {
            SVEngineNotifications.RaiseNeedMorePremiumCurrency(heroName, "buyout");
        }
        else
        {
            int cost = 0;
            // The cost value returns the premium amount spent to cover any shortfall; it is
            // tracked only when above 0.
            GameInventoryManager.Instance.DeductRequirements(itemData.purchaseCosts, GameInventoryManager.Currency, "buythrough_resources/consumablehero" + "/" + itemData.itemName + "/", ref cost);
            if (cost > 0)
            {
                SVSingletonBehaviour<StatManager>.Instance.TrackEconomy(-cost, cashItemName, "outflow", heroName, "buyout");
            }
			SVGameNotifications.RaiseMarketBuyComplete(itemData.itemName, itemData, GetMarketCategoryName(itemData.itemName));
			// The hired entry is added before MoveOrSpawnMercenary, because visibility is decided
			// by IsHired.
			_hiredMercenaries.Add(new MercenaryData(itemData.id, itemData.itemName));
            MoveOrSpawnMercenary(itemData.itemName);
            RaiseMercenaryHired(itemData.id);
            // Saving here persists both the new hire and the count bumped synchronously by the
            // event above.
            SVGameManager.SaveGameProgress();
        }
    }

    public void ConfirmHeroHire(ProtoConsumableItem itemData)
    {
        if (!_isShowingConfirmation)
        {
            // The visible entry for this hero is confirmed, which can differ from itemData; the
            // body text still uses itemData's costs.
            _heroToConfirm = GetDataByHeroName(itemData.itemName);
            if(_heroToConfirm == null)
            {
                return;
            }

            string title = ZLoc.T2("Dialogs", "Mercenary_ConfirmPurchase_Title");
            KeyValuePair<string, int>[] costArray = GetPurchaseCost(itemData);
            Dictionary<string, object> placeholders = new Dictionary<string, object>();
            placeholders.Add("item", GetHeroName(itemData.itemName));

            // add the cost info from the base powerup
            int costCount = 0;
            foreach (var kvp in costArray)
            {
                // Zero-amount entries are skipped, so the placeholder numbering stays dense, 1
                // through N.
                if (kvp.Value == 0)  // this occurs now that premium currencies are embedded in the purchase array
                {
                    continue;
                }
                costCount++;
                ILocalizerToken token = ZLoc.TK("Item", kvp.Key + "_name", String.Empty, kvp.Value);
                placeholders.Add("purchaseItemAmount" + costCount.ToString(), kvp.Value);
                placeholders.Add("purchaseItemName" + costCount.ToString(), token);
            }

            string body;
            if (costCount == 0)  // doubronium is free
            {
                body = ZLoc.T("Dialogs", "Mercenary_ConfirmPurchase_Body_Free", placeholders);
            }
            else
            {
                // N paid costs select the Body1 … BodyN key; each N needs its own localization
                // entry.
                body = ZLoc.T("Dialogs", "Mercenary_ConfirmPurchase_Body" + costCount.ToString(), placeholders);
            }

            string yesButton = ZLoc.T("Dialogs", "Mercenary_ConfirmPurchase_Yes");
            string noButton = ZLoc.T("Dialogs", "Mercenary_ConfirmPurchase_No");

            SVGenericMultifunctionDialog dialog = SVGenericMultifunctionDialog.Open(title, body, new string[] { yesButton, noButton });

            // The No button has no callback; closing the dialog resets the flag through
            // CloseDelegate.
            dialog.SetButtonCallbacks(new Action[] { () => { OnConfirmHeroPurchase(); }, null });
            dialog.GetComponent<SVDialog>().CloseDelegate = () => { OnCloseConfirmation(); };

            dialog.DismissOnAnyButton = true;
            dialog.ShowCloseButton = true;

            // The flag is set last; if Open throws, no confirmation is blocked.
            _isShowingConfirmation = true;
        }
    }    

    public void ConfirmHeroHire(string heroName)
    {
        ProtoConsumableItem itemData = GetDataByHeroName(heroName);
        if(itemData != null)
        {
            ConfirmHeroHire(itemData);
        }
    }

    void OnConfirmHeroPurchase()
    {
        HireHero(_heroToConfirm);
    }

    void OnCloseConfirmation()
    {
        _isShowingConfirmation = false;
    }
    
    /// <summary>
    /// Removes a mercenary from the list, taking a hero name
    /// </summary>
    /// <param name="heroName">The name of the hero to dismiss as a mercenary</param>
    public void DismissMercenary(string heroName)
    {
        if(!IsHeroHired(heroName))
        {
            return;
        }

        // Find and remove the data, which is the proper broadcast for this activity
        MercenaryData data = GetMercenaryDataByHeroName(heroName);
        // Unlike ExpireMercenaries, this raises no event and does not save.
        _hiredMercenaries.Remove(data);
    }

    /// <summary>
    /// Checks to see if the mercenary has expired, won't cause a removal of the mercenary
    /// but only serve to help with UI creation
    /// </summary>
    /// <param name="itemName"></param>
    /// <returns></returns>
    public bool IsExpired(string itemName)
    {
        // Get the data for the mercenary
        MercenaryData data = GetMercenaryDataByHeroName(itemName);
        // If there is no data, its not hired, and hasn't expired (its not really hired either)
        if(data == null)
        {
            return false;
        }

        // We get the data with the data
        ProtoConsumableItem item = GetData(data.consumableItemName);
        // No item defined, so not expired (or shouldn't be)
        if(item == null)
        {
            return false;
        }

        // Return whether the hire time plus duration is greater then the current time
        return data.startTimestamp + item.durationSeconds > SVTime.OverriddenCurrentUnix();
    }

    /// <summary>
    /// Checks if the mercenary has reached its maximum use causing it to expire earlier
    /// </summary>
    /// <param name="consumableItemName">The data to check for max uses</param>
    /// <returns>True if the data has a hired mercenary and its 'uses' reached the maxUses</returns>
    public bool HasReachedMaxUses(string consumableItemName)
    {
        // Get The consumable item data        
        ProtoConsumableItem item = GetData(consumableItemName);
        // Check if the mercenary is actually hired
        if(item == null || !IsHeroHired(item.itemName) || item.maxUses == -1) // -1 is unlimited uses
        {
            return false;            
        }

        // Get the mercenary data, as we have checked its hired we don't need to check for null
        MercenaryData data = GetMercenaryData(item.id);
        // Return if the data is greater
        return (data.uses >= item.maxUses);
    }

    /// <summary>
    /// Gets the mercenary data based on the hero's name.  
    /// </summary>
    /// <param name="heroName">The hero's name to get data from</param>
    /// <returns>The MercenaryData object if its found, if not returns null</returns>
    public MercenaryData GetMercenaryDataByHeroName(string heroName)
    {
        return _hiredMercenaries.Find(x => x.heroName == heroName);
    }

    /// <summary>
    /// Obtain a Mercenary's data based on its consumable item name
    /// </summary>
    /// <param name="consumableItemName">The consumable item name - marketing name</param>
    /// <returns></returns>
    public MercenaryData GetMercenaryData(string consumableItemName)
    {
        return _hiredMercenaries.Find(x => x.consumableItemName == consumableItemName);
    }
    
    public string GetHeroName(string heroName)
    {
		// int.MinValue is passed as the count argument to this token.
		ILocalizerToken heroTK = ZLoc.TK("Item", heroName + "_name", String.Empty, int.MinValue);
        return ZLoc.T2("App", "ItemNameToFriendlyItemName", new object[] { "itemName", heroTK });
    }

    public string GetHeroDescription(string heroName)
    {
        return ZLoc.T("Item", heroName + "_description");
    }
    
    public KeyValuePair<string, int>[] GetPurchaseCost(ProtoConsumableItem itemData)
    {
        if(itemData == null)
        {
            return new KeyValuePair<string, int>[0];
        }

        return itemData.purchaseCosts;
    }

    public string GetMarketCategoryName(string itemName)
    {
        return "ProtoRoyal";
    }
    
    public void ShowInfoDialog(string consumableItemName)
    {
        // hook up the locs for all consumable items to eventName_mercenaryExpired format.
        string title = ZLoc.T("Dialogs", "Mercenary_Info_Title_" + consumableItemName);
        string body = ZLoc.T("Dialogs", "Mercenary_Info_" + consumableItemName);
        string button = ZLoc.T("Dialogs", "Mercenary_Info_Button");

        SVGenericMultifunctionDialog dialog = SVGenericMultifunctionDialog.Open(title, body, new string[] { button });
        dialog.DismissOnAnyButton = true;
    }

    #endregion    

    /// <summary>
    /// If the hero doesn't exist, spawn it at the anchor, otherwise just move it to the anchor
    /// </summary>
    /// <param name="id">The name of the hero</param>
    private void MoveOrSpawnMercenary(string id)
    {
        ProtoConsumableItem item = GetDataByHeroName(id);
        if(item == null)
        {
            return;
        }

        HeroManager heroManager = HeroManager.Instance;
        if (heroManager != null)
        {
            // If the anchor is missing, the hero is placed at the world origin.
            GameObject gameBoardAnchor = GameObject.Find(item.gameboardAnchorName);
            Vector3 pos = Vector3.zero;
            if (gameBoardAnchor != null)
            {
                pos = gameBoardAnchor.transform.position;
            }

            HeroBehavior existingHero = heroManager.GetHero(item.itemName);
            if (existingHero != null)
            {
                GameObject heroObj = existingHero.gameObject;
                heroObj.transform.position = pos;
            }
            else
            {
                // Hero's might not be loaded yet, go ahead and place hero.
                existingHero = heroManager.SpawnAndRegisterLocalHero(item.itemName, pos);
            }

            if (existingHero != null)
            {
                // The hero stays registered when its hire ends and is only hidden.
                existingHero.SetVisibility(IsHired(item.id));
            }
        }
    }

    #region User Blob Methods

    public Dictionary<string, object> GetBlobDataToSave()
    {
        Dictionary<string, object> blobData = new Dictionary<string, object>(0);

        List<Dictionary<string, object>> serialized = new List<Dictionary<string, object>>(0);
        // Iterate through data and save
        foreach(MercenaryData data in _hiredMercenaries)
        {
            serialized.Add(data.Serialize());
        }
        // Save down the data we want to save
        blobData["hiredMercenaries"] = serialized;
       
		// Save down the dictionary
		blobData["hireCount"] = _mercenaryHireCount.ToDictionary(k => k.Key, k => k.Value);

        return blobData;
    }

    public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
    {
        // Restoring replaces both the hires and the counts completely; entries are not merged.
        List<Dictionary<string, object>> deserialized = membersAndValues.GetList<Dictionary<string, object>>("hiredMercenaries");
        // Create the list if it doesn't exist
        if (_hiredMercenaries == null)
        {
            _hiredMercenaries = new List<MercenaryData>(0);
        }

        // Clear it before restoring
        _hiredMercenaries.Clear();
        // Check the list
        if (deserialized != null)
        {
            foreach (Dictionary<string, object> data in deserialized)
            {
                _hiredMercenaries.Add(new MercenaryData(data));
            }
        }

		if (_mercenaryHireCount == null)
		{
			_mercenaryHireCount = new SODictionary<int>();
		}
		_mercenaryHireCount.Clear();
		Dictionary<string, object> hireDict = membersAndValues.GetDictionary("hireCount");
		if (hireDict != null)
		{
			foreach (KeyValuePair<string, object> kvp in hireDict)
			{
				// Convert handles the numeric types the blob may store, such as long or double.
				_mercenaryHireCount.Add(kvp.Key, Convert.ToInt32(kvp.Value));
			}
	    }
    }    
    #endregion
}
