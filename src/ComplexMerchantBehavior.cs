/*
 * Keeps a merchant's two kinds of requests: single-item requests in _zrtOrders and bundles of
 * several items in _matchupOrders. Awake registers the component for user-blob saving and loads
 * the merchant's proto data. Once any land under the merchant is degloomed, Initialize queues the
 * intro dialog, builds either list if it is still empty after a restore, and sets the Flags
 * indicators. Flags hold the single-item requests first and the bundles after them. Each build or
 * refresh writes the game progress, and GetBlobDataToSave and RestoreFromBlobData carry the lists
 * as nested dictionaries.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ComplexMerchantBehavior : GameTouchBehavior, IUserBlobCallbacks2
{
	/// <summary>
	/// One requested item id with the number of that item wanted; shared by both request kinds and
	/// saved as a two-key dictionary.
	/// </summary>
	public class Order
	{
		public string itemId = string.Empty;
		public int count = 0;
		
		public Order(string itemId, int count)
		{
			this.itemId = itemId;
			this.count = count;
		}
		
		public Dictionary<string, object> Save()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			
			dict["itemId"] = itemId;
			dict["count"] = count;
			
			return dict;
		}
		
		/// <summary>
		/// Any exception while reading is swallowed. The order then keeps the fields already read
		/// and the empty defaults for the rest, so Load never returns null.
		/// </summary>
		public static Order Load(Dictionary<string, object> dict)
		{
			Order order = new Order(string.Empty, 0);
			try
			{
				order.itemId = dict.GetOrDefault("itemId", string.Empty);
				order.count = dict.GetOrDefault("count", 0);
			}
			catch (Exception)
			{
			}

			return order;
		}
	}
	
	/// <summary>
	/// A single-item request plus the time its cooldown ends; the constructor keeps order non-null
	/// so ItemId and Count can read it.
	/// </summary>
	public class SingleOrder
	{
		public Order order;
		public long coolDownExpirationTimestamp = 0;
		
		public SingleOrder(Order order)
		{
			if (order != null)
			{
				this.order = order;
			}
			else
			{
				this.order = new Order(string.Empty, 0);
			}
			coolDownExpirationTimestamp = 0;
		}
		
		public string ItemId
		{
			get
			{
				return order.itemId;
			}
		}
		
		public int Count
		{
			get
			{
				return order.count;
			}
		}
		
		public Dictionary<string, object> Save()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			
			dict["coolDownExpirationTimestamp"] = coolDownExpirationTimestamp;
			dict["order"] = order.Save();
			
			return dict;
		}
		
		/// <summary>
		/// A missing or non-dictionary "order" entry leaves the empty placeholder order in place.
		/// The (long) cast makes the cooldown default match the field's type.
		/// </summary>
		public static SingleOrder Load(Dictionary<string, object> dict)
		{			
			SingleOrder singleOrder = new SingleOrder(new Order(String.Empty, 0));
			
			try
			{
				singleOrder.coolDownExpirationTimestamp = dict.GetOrDefault("coolDownExpirationTimestamp", (long)0);
				
				object orderMaybe;
				if (dict.TryGetValue("order", out orderMaybe))
				{
					var orderDict = orderMaybe as Dictionary<string, object>;
					if (orderDict != null)
					{
						singleOrder.order = Order.Load(orderDict);
					}
				}
			}
			catch (Exception)
			{
			}
			
			return singleOrder;
		}
	}
	
	/// <summary>
	/// A bundle of orders that share one cooldown timestamp; the bundle's flag lights only when
	/// every order in it can be filled.
	/// </summary>
	public class MatchupOrder
	{
		public List<Order> orders = new List<Order>(0);
		public long coolDownExpirationTimestamp = 0;

		public MatchupOrder(List<Order> orders)
		{
			if (orders != null)
			{
				this.orders = orders;
			}
			else
			{
				orders = new List<Order>(0);
			}
			coolDownExpirationTimestamp = 0;
		}
		
		public Dictionary<string, object> Save()
		{
			var dict = new Dictionary<string, object>();
			
			dict["coolDownExpirationTimestamp"] = coolDownExpirationTimestamp;
			
			var list = new List<Dictionary<string, object>>(0);
			foreach (Order order in orders)
			{
				list.Add(order.Save());
			}
			dict["orders"] = list;
			
			return dict;
		}
		
		/// <summary>
		/// Only a List&lt;object&gt; under "orders" is read, and its entries that are not
		/// dictionaries are skipped. A failure partway keeps the orders already added.
		/// </summary>
		public static MatchupOrder Load(Dictionary<string, object> dict)
		{
			var matchupOrder = new MatchupOrder(new List<Order>(0));
			
			try
			{
				matchupOrder.coolDownExpirationTimestamp = dict.GetOrDefault("coolDownExpirationTimestamp", (long)0);
				
				object ordersMaybe;
				if (dict.TryGetValue("orders", out ordersMaybe))
				{
					var ordersList = ordersMaybe as List<object>;
					if (ordersList != null)
					{
						foreach (object orderMaybe in ordersList)
						{
							var orderDict = orderMaybe as Dictionary<string, object>;
							if (orderDict != null)
							{
								var order = Order.Load(orderDict);
								matchupOrder.orders.Add(order);
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
			
			return matchupOrder;
		}		
	}
	
	/// <summary>
	/// Together these set the lowest unlock level a bundle item may have: Min(_minItemLevel, player
	/// level - _minItemLevelDifference). At level 40 that is Min(30, 25) = 25; at level 50 it is
	/// 30; at level 10 it is -5, so every unlocked item passes.
	/// </summary>
	private const int _minItemLevelDifference = 15;
	private const int _minItemLevel = 30;
	
	/// <summary>
	/// These counts come from their initializers rather than from serialized data; they size the
	/// lists and the Flags layout.
	/// </summary>
	[NonSerialized]
	public int NumZRTOrders = 3;
	[NonSerialized]
	public int NumMatchupOrders = 2;
	[NonSerialized]
	public int MaxNumOrdersInMatchup = 3;
	
	/// <summary>
	/// Indicator objects: entries 0 to NumZRTOrders-1 map to single-item requests and the next
	/// NumMatchupOrders to bundles. With 3 and 2, Flags[3] and Flags[4] show bundles 0 and 1.
	/// </summary>
	public GameObject[] Flags;
	
	private List<SingleOrder> _zrtOrders = new List<SingleOrder>(0);
    private List<MatchupOrder> _matchupOrders = new List<MatchupOrder>(0);
	
	private const string _kIntroPrefabName = "UIPrefabFolder/ComplexMerchantIntro";
	
	private ProtoComplexMerchant _complexMerchantData;
    public ProtoComplexMerchant ComplexMerchantData
    {
        get
        {
            return _complexMerchantData;
        }
    }
	
	/// <summary>
	/// Set only once the intro dialog has been set up, and saved, so a restored true skips the
	/// intro.
	/// </summary>
	private bool _introDialogSeen = false;
	
	public List<SingleOrder> ZRTOrders
	{
		get
		{
			return _zrtOrders;
		}
	}
	
   	public List<MatchupOrder> MatchupOrders
	{
		get
		{
			return _matchupOrders;
		}
	}
	
	/// <summary>
	/// Registration comes first so the blob system can call RestoreFromBlobData. Without proto data
	/// or with either item list empty, the component removes itself and none of the order logic
	/// runs.
	/// </summary>
	public void Awake()
	{
		SVSingletonBehaviour<SVGameManager>.Instance.RegisterComponentForUserBlob(this);
		 
		SVDataScript dataScript = GetComponent<SVDataScript>();
		if (dataScript != null)
		{
			_complexMerchantData = GetComplexMerchantData(dataScript.ProtoInstanceName);
		}
			
		if (_complexMerchantData == null ||
			_complexMerchantData.zrtItems == null ||
			_complexMerchantData.zrtItems.Length == 0 ||
			_complexMerchantData.matchupItems == null ||
			_complexMerchantData.matchupItems.Length == 0)
		{
			Destroy(this);			
		}
	}
	
	public override void Start()
	{
		base.Start();
		// These events are static, so each subscription must be undone in OnDestroy, or they would
		// keep calling this component after it is destroyed.
		SVEntityChunkManager.LoadAddedEntitiesComplete += OnEntitiesLoaded;
		SVEngineNotifications.ResourceChanged += ResourceChangedCallback;
		SVGameNotifications.LandExpansionDegloom += OnLandExpansionDegloom;
	}
	
	private void OnDestroy()
	{
		SVEntityChunkManager.LoadAddedEntitiesComplete -= OnEntitiesLoaded;
		SVEngineNotifications.ResourceChanged -= ResourceChangedCallback;
		SVGameNotifications.LandExpansionDegloom -= OnLandExpansionDegloom;
	}

	/// <summary>
	/// Handles merchants whose land was already degloomed when entities loaded. The degloom handler
	/// is dropped afterwards so a later degloom does not run Initialize a second time.
	/// </summary>
	private void OnEntitiesLoaded()
	{
		if (IsDegloomedOnGameboard())
		{
			Initialize();
			SVGameNotifications.LandExpansionDegloom -= OnLandExpansionDegloom;
		}
	}

    /// <summary>
    /// Starts the merchant when a degloom event includes any parcel under its footprint. Without an
    /// obstruction the footprint counts as 1 by 1.
    /// </summary>
    private void OnLandExpansionDegloom(HashSet<String> itemIds)
    {
    	SVObstruction obstruction = gameObject.GetComponent<SVObstruction>();
		int landSizeX = 1;
		int landSizeZ = 1;
		if(obstruction != null)
		{
			landSizeX = obstruction.sizeX;
			landSizeZ = obstruction.sizeZ;
		}
		IEnumerable<string> coveredParcels = SVSingletonBehaviour<LandExpansionManager>.Instance.CoveredLandExpansions(base.transform.position, landSizeX, landSizeZ);
		
		foreach (string itemId in coveredParcels)
		{
			if (itemIds.Contains(itemId))
			{
				Initialize();
				return;
			}
		}

    }

	/// <summary>
	/// The empty-list checks keep restored requests, so only a first start or a lost save builds
	/// new ones. Flags are refreshed last, after both lists exist.
	/// </summary>
	private void Initialize()
	{
		TryShowIntroDialog();
		if (_zrtOrders.Count == 0)
		{
			SetupZRTOrders();
		}
		if (_matchupOrders.Count == 0)
		{
			SetupInitialMatchupOrders();
		}
		RefreshFlags();
	}
	
	/// <summary>
	/// Keys here must match those read in RestoreFromBlobData. Each request writes its own nested
	/// dictionary.
	/// </summary>
	public Dictionary<string, object> GetBlobDataToSave()
	{
		var dict = new Dictionary<string, object>();
		dict["introDialogSeen"] = _introDialogSeen;
				
		var zrtList = new List<Dictionary<string, object>>(0);
		foreach (SingleOrder order in _zrtOrders)
		{
			zrtList.Add(order.Save());
		}
		dict["zrtOrders"] = zrtList;
		
		var matchupList = new List<Dictionary<string, object>>(0);
		foreach (MatchupOrder order in _matchupOrders)
		{
			matchupList.Add(order.Save());
		}
		dict["matchupOrders"] = matchupList;
			
		return dict;
	}
	
	/// <summary>
	/// Both lists are rebuilt from scratch; a missing or malformed key leaves that list empty, and
	/// Initialize then fills it.
	/// </summary>
	public void RestoreFromBlobData(Dictionary<string, object> dict)
	{
		_introDialogSeen = dict.GetOrDefault("introDialogSeen", false);

		_zrtOrders = new List<SingleOrder>(0);
		object zrtOrdersMaybe;
		if (dict.TryGetValue("zrtOrders", out zrtOrdersMaybe))
		{
			var zrtOrdersList = zrtOrdersMaybe as List<object>;
			if (zrtOrdersList != null)
			{
				foreach (object orderMaybe in zrtOrdersList)
				{
					var orderDict = orderMaybe as Dictionary<string, object>;
					if (orderDict != null)
					{
						_zrtOrders.Add(SingleOrder.Load(orderDict));
					}
				}
			}
		}

		_matchupOrders = new List<MatchupOrder>(0);
		object matchupOrdersMaybe;
		if (dict.TryGetValue("matchupOrders", out matchupOrdersMaybe))
		{
			var matchupOrdersList = matchupOrdersMaybe as List<object>;
			if (matchupOrdersList != null)
			{
				foreach (object orderMaybe in matchupOrdersList)
				{
					var orderDict = orderMaybe as Dictionary<string, object>;
					if (orderDict != null)
					{
						_matchupOrders.Add(MatchupOrder.Load(orderDict));
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Candidates come first from the runtime-configured list, keeping only unlocked items. If that
	/// gives fewer than NumZRTOrders, random unlocked proto items fill the gap, then NumZRTOrders
	/// are drawn at random without repeats.
	/// </summary>
	public void SetupZRTOrders()
	{
		List<Order> zrtOrders = GetZRTOrders();
		List<Order> sortedZRTOrders = new List<Order>();
		for(int i = 0; i < zrtOrders.Count; i++)
		{
			if(this.IsItemLevelAppropriate(zrtOrders[i].itemId))
			{
				sortedZRTOrders.Add(zrtOrders[i]);
			} 
		}
		// This is the shortfall, despite its name. With 1 usable configured item and NumZRTOrders
		// 3 it is 2, so two proto items are added. With 5 usable items it is negative and no proto
		// items are added.
		int numValidItems = NumZRTOrders - sortedZRTOrders.Count;
		// One generator for every pick below, so the picks do not repeat a clock seed.
		System.Random rnd = new System.Random();

		if (numValidItems > 0)
		{
			// not enough configured items.  Find more possible ZRT items
			List<Order> possibleZRTOrders = new List<Order>(0);
			for (int k = 0; k < _complexMerchantData.zrtItems.Length; k++)
			{
				if(this.IsItemLevelAppropriate(_complexMerchantData.zrtItems[k].item))
				{
					possibleZRTOrders.Add(new Order(_complexMerchantData.zrtItems[k].item, _complexMerchantData.zrtItems[k].count));
				}
			}
			for (; numValidItems > 0 && possibleZRTOrders.Count > 0; numValidItems--)
			{
				// put those new ZRT items into sortedZRTOrders
				int randomIndex = rnd.Next(possibleZRTOrders.Count);
				sortedZRTOrders.Add(possibleZRTOrders[randomIndex]);
				possibleZRTOrders.Remove(possibleZRTOrders[randomIndex]);
			}
		}
		
		// Drawing stops early when candidates run out, so the list may hold fewer than
		// NumZRTOrders requests.
		_zrtOrders = new List<SingleOrder>(0);
		for (int j = 0; j < NumZRTOrders && sortedZRTOrders.Count > 0; j++)
		{
			// shuffle sortedZRTOrders and pick n random Zrts from there
			int randomIndex = rnd.Next(sortedZRTOrders.Count);
			_zrtOrders.Add(new SingleOrder(sortedZRTOrders[randomIndex]));
			sortedZRTOrders.Remove(sortedZRTOrders[randomIndex]);
		}
		
		SVGameManager.SaveGameProgress();
	}

	/// <summary>
	/// Replaces one single-item request with a random item held by no slot, including the one being
	/// replaced. Index must not be negative.
	/// </summary>
	public void RefreshZRTOrder(int index)
	{
		if (index >= _zrtOrders.Count)
		{
			// Padding adds just the entries needed to reach index. For example, with Count 1 and
			// index 2, it adds two.
			for (int i = _zrtOrders.Count; i <= index; i++)
			{
				_zrtOrders.Add(new SingleOrder(new Order(string.Empty, 0)));
			}
		}
		
		// The cooldown is cleared on the current request, so a slot with no replacement keeps its
		// old item with no cooldown.
		SingleOrder singleOrder = _zrtOrders[index];
		singleOrder.coolDownExpirationTimestamp = 0;
		
		HashSet<string> existingItems = new HashSet<string>();
		for (int i = 0; i < _zrtOrders.Count; i++)
		{
			existingItems.Add(_zrtOrders[i].order.itemId);
		}
				
		List<Order> zrtOrders = GetZRTOrders();
		List<Order> sortedZRTOrders = new List<Order>(0);
		for (int i = 0; i < zrtOrders.Count; i++)
		{
			if (!existingItems.Contains(zrtOrders[i].itemId))
			{
				if (IsItemLevelAppropriate(zrtOrders[i].itemId))
				{
					sortedZRTOrders.Add(zrtOrders[i]);
				}
			}
		}

		// Proto items are used only when no runtime-configured item is both unused and unlocked.
		if(sortedZRTOrders.Count == 0)
		{
			for (int i = 0; i < _complexMerchantData.zrtItems.Length; i++)
			{
				if (!existingItems.Contains(_complexMerchantData.zrtItems[i].item))
				{
					if (IsItemLevelAppropriate(_complexMerchantData.zrtItems[i].item))
					{
						sortedZRTOrders.Add(new Order(_complexMerchantData.zrtItems[i].item, _complexMerchantData.zrtItems[i].count));
					}
				}
			}
		}

		// With no candidate at all, the slot is left unchanged apart from its cleared cooldown.
		if (sortedZRTOrders.Count > 0)
		{
			System.Random rnd = new System.Random();
			int randomIndex = rnd.Next(sortedZRTOrders.Count);
			_zrtOrders[index] = new SingleOrder(sortedZRTOrders[randomIndex]);
		}
		
		RefreshFlags();
		SVGameManager.SaveGameProgress();
	}

	/// <summary>
	/// Builds NumMatchupOrders bundles, which must be at least 1 because bundle 0 is filled
	/// directly. Items are drawn without replacement from per-difficulty bins, so no item appears
	/// in two bundles.
	/// </summary>
	public void SetupInitialMatchupOrders()
	{
		_matchupOrders = new List<MatchupOrder>(0);
		
		for (int j = 0; j < NumMatchupOrders; j++)
		{
			_matchupOrders.Add(new MatchupOrder(new List<Order>(0)));
		}
		
		// Let's break all these matchup items into bins, according to their difficulty
		int numDifficultyLevels = Enum.GetNames(typeof(ComplexMerchantItemDifficulty)).Length;
		// Out-of-range difficulty values are clamped into the first or last bin rather than
		// dropped.
		List<Order>[] poolOfItemsByDifficulty = new List<Order>[numDifficultyLevels];
		for (int i = 0; i < numDifficultyLevels; i++)
		{
			poolOfItemsByDifficulty[i] = new List<Order>(0);
		}
		
		// Filters out items unlocked too long ago as well as items not yet unlocked; see the
		// constants for worked values.
		int itemLevel = Mathf.Min(_minItemLevel, SVSingletonBehaviour<SVLevelManager>.Instance.Level - _minItemLevelDifference);
		
		for (int j = 0; j < _complexMerchantData.matchupItems.Length; j++)
		{
			if (IsItemLevelAppropriate(_complexMerchantData.matchupItems[j].item, itemLevel))
			{
				int difficultyIndex = Mathf.Clamp((int)_complexMerchantData.matchupItems[j].difficulty, 0, numDifficultyLevels - 1);
				poolOfItemsByDifficulty[difficultyIndex].Add(new Order(_complexMerchantData.matchupItems[j].item, _complexMerchantData.matchupItems[j].count));
			}
		}
		
		ProtoComplexMerchantMatchupLevel matchupLevel = GetRightMatchupLevel(_complexMerchantData);
		
		// These lines need at least three difficulty levels. Bins after the third keep weight 0
		// and are never drawn from.
		int[] matchupLevelWeights = new int[numDifficultyLevels];
		matchupLevelWeights[0] = matchupLevel.easyWeight;
		matchupLevelWeights[1] = matchupLevel.mediumWeight;
		matchupLevelWeights[2] = matchupLevel.hardWeight;
		
		System.Random rnd = new System.Random();
		
		// The first Matchup has 3 easy items
		{
			int i = 0;
			{
				// Bundle 0 ignores the weights: up to three easy items, fewer if the easy bin runs
				// out.
				for (int k = 0; k < 3; k++)
				{
					if (poolOfItemsByDifficulty[0].Count == 0)
					{
						break;
					}
					int randomIndex = rnd.Next(poolOfItemsByDifficulty[0].Count);
					_matchupOrders[i].orders.Add(poolOfItemsByDifficulty[0][randomIndex]);
					poolOfItemsByDifficulty[0].Remove(poolOfItemsByDifficulty[0][randomIndex]);
				}
			}
		}
		
		// The rest of them are shuffled according to their difficulty
		for (int j = 1; j < NumMatchupOrders; j++)
		{	
			// Each later bundle takes up to the tier's weight from each bin. Weights 2, 1, 0 give
			// up to two easy items and one medium one.
			for (int i = 0; i < numDifficultyLevels; i++)
			{
				int numItemsToPick = matchupLevelWeights[i];
				for (int k = 0; k < numItemsToPick; k++)
				{
					if (poolOfItemsByDifficulty[i].Count == 0)
					{
						break;
					}
					int randomIndex = rnd.Next(poolOfItemsByDifficulty[i].Count);
					_matchupOrders[j].orders.Add(poolOfItemsByDifficulty[i][randomIndex]);
					poolOfItemsByDifficulty[i].Remove(poolOfItemsByDifficulty[i][randomIndex]);
				}
			}
		}
		
		SVGameManager.SaveGameProgress();
	}
	
	/// <summary>
	/// Redraws one bundle from the tier weights. Its own items may return, but items held by other
	/// bundles may not. Index must not be negative.
	/// </summary>
	public void RefreshMatchupOrder(int index)
	{
		if (index >= _matchupOrders.Count)
		{
			// Like the single-request padding, this adds placeholder bundles until index is valid.
			for (int i = _matchupOrders.Count; i <= index; i++)
			{
				_matchupOrders.Add(new MatchupOrder(new List<Order>(0)));
			}
		}
		
		_matchupOrders[index].coolDownExpirationTimestamp = 0;
		
		// A bundle larger than MaxNumOrdersInMatchup is discarded here, so it cannot come back
		// through the fallback below.
		if(_matchupOrders[index].orders.Count > MaxNumOrdersInMatchup)
		{
			_matchupOrders[index] = new MatchupOrder(new List<Order>(0));			
		}
		
		// The old bundle is kept aside and its slot emptied before gathering existing items, which
		// is why its items stay eligible.
		MatchupOrder matchupOrder = _matchupOrders[index];
		_matchupOrders[index] = new MatchupOrder(new List<Order>(0));
		
		HashSet<string> existingItems = new HashSet<string>();
		for (int j = 0; j < _matchupOrders.Count; j++)
		{
			for (int k = 0; k < _matchupOrders[j].orders.Count; k++)
			{
				existingItems.Add(_matchupOrders[j].orders[k].itemId);
			}
		}
		
		// Let's break all these matchup items into bins, according to their difficulty
		int numDifficultyLevels = Enum.GetNames(typeof(ComplexMerchantItemDifficulty)).Length;
		List<Order>[] poolOfItemsByDifficulty = new List<Order>[numDifficultyLevels];
		for (int i = 0; i < numDifficultyLevels; i++)
		{
			poolOfItemsByDifficulty[i] = new List<Order>(0);
		}
		
		int itemLevel = Mathf.Min(_minItemLevel, SVSingletonBehaviour<SVLevelManager>.Instance.Level - _minItemLevelDifference);

		for (int j = 0; j < _complexMerchantData.matchupItems.Length; j++)
		{
			if (!existingItems.Contains(_complexMerchantData.matchupItems[j].item))
			{
				if (IsItemLevelAppropriate(_complexMerchantData.matchupItems[j].item, itemLevel))
				{
					int difficultyIndex = Mathf.Clamp((int)_complexMerchantData.matchupItems[j].difficulty, 0, numDifficultyLevels - 1);
					poolOfItemsByDifficulty[difficultyIndex].Add(new Order(_complexMerchantData.matchupItems[j].item, _complexMerchantData.matchupItems[j].count));
				}
			}
		}
		
		ProtoComplexMerchantMatchupLevel matchupLevel = GetRightMatchupLevel(_complexMerchantData);
		
		int[] matchupLevelWeights = new int[numDifficultyLevels];
		matchupLevelWeights[0] = matchupLevel.easyWeight;
		matchupLevelWeights[1] = matchupLevel.mediumWeight;
		matchupLevelWeights[2] = matchupLevel.hardWeight;

		System.Random rnd = new System.Random();
		for (int i = 0; i < numDifficultyLevels; i++)
		{
			int numItemsToPick = matchupLevelWeights[i];
			for (int k = 0; k < numItemsToPick; k++)
			{
				if (poolOfItemsByDifficulty[i].Count == 0)
				{
					break;
				}
				int randomIndex = rnd.Next(poolOfItemsByDifficulty[i].Count);
				_matchupOrders[index].orders.Add(poolOfItemsByDifficulty[i][randomIndex]);
				poolOfItemsByDifficulty[i].Remove(poolOfItemsByDifficulty[i][randomIndex]);
			}
		}
		
		// no orders available for this refresh
		if (_matchupOrders[index].orders.Count == 0)
		{
			// The old bundle comes back only when nothing could be drawn; its cooldown was already
			// cleared above.
			if(matchupOrder.orders.Count > 0)
			{
				_matchupOrders[index] = matchupOrder;
			}
		}
		
		RefreshFlags();
		SVGameManager.SaveGameProgress();
	}
	
	/// <summary>
	/// True only when the item exists in the inventory proto data, the player's level has reached
	/// its unlock level, and that unlock level is at least minItemLevel. With player level 40 and
	/// floor 25, unlock 20 fails, 30 passes and 45 fails.
	/// </summary>
	private bool IsItemLevelAppropriate(string itemId, int minItemLevel = 0)
	{
		SODictionary<ProtoInventoryItem> dictionary = SVProtoDatabase.GetSODictionaryByType<ProtoInventoryItem>(true);
		ProtoInventoryItem itemData;
		if (dictionary.TryGetValue(itemId, out itemData) && SVSingletonBehaviour<SVLevelManager>.Instance.Level >= itemData.levelUnlock && itemData.levelUnlock >= minItemLevel)
		{
			return true;
		}
		return false;
	}

	// Manage flag indicator state
	private void RefreshFlags()
	{
		// Flags past the array end are skipped, and a flag with no request behind it is turned
		// off. Flags past NumZRTOrders + NumMatchupOrders are not touched.
		for (int i = 0; i < NumZRTOrders; i++)
		{
			if (i >= Flags.Length)
			{
				break;
			}
			
			int orderIndex = i;
			
			if (orderIndex >= _zrtOrders.Count)
			{
				Flags[i].SetActive(false);
			}
			else
			{
				int zrtItemCount = SVSingletonBehaviour<SVInventoryManager>.Instance.GetCount(GameInventoryManager.Currency, _zrtOrders[orderIndex].ItemId);
				// A zero-count request never lights its flag, even when the player holds none of
				// the item.
				bool enabled = (zrtItemCount >= _zrtOrders[orderIndex].Count) && (_zrtOrders[orderIndex].Count > 0);
				Flags[i].SetActive(enabled);
			}
		}
		
		for (int i = NumZRTOrders; i < NumMatchupOrders + NumZRTOrders; i++)
		{
			if (i >= Flags.Length)
			{
				break;
			}
			
			int orderIndex = i - NumZRTOrders;
			
			if (orderIndex >= _matchupOrders.Count)
			{
				Flags[i].SetActive(false);
			}
			else
			{
				// An empty bundle stays unlit; otherwise the first item the Currency inventory
				// cannot cover turns the flag off.
				bool enabled = _matchupOrders[orderIndex].orders.Count > 0;			
				for (int j = 0; j < _matchupOrders[orderIndex].orders.Count; j++)
				{
					int matchupItemCount = SVSingletonBehaviour<SVInventoryManager>.Instance.GetCount(GameInventoryManager.Currency, _matchupOrders[orderIndex].orders[j].itemId);
					if (matchupItemCount < _matchupOrders[orderIndex].orders[j].count)
					{
						enabled = false;
						break;
					}
				}
				
				Flags[i].SetActive(enabled);
			}
		}
	}
	
	/// <summary>
	/// Reads a runtime value of comma-separated "itemId:count" pairs, such as "a:2,b:5". A pair is
	/// skipped unless it has exactly two parts, the item id exists in the inventory proto data and
	/// the count parses as an int.
	/// </summary>
	private List<Order> GetZRTOrders()
	{
		var zrtOrderList = new List<Order>(0);
		
		var realizedDictValue = SVZRuntime.Values.GetOrDefault("ComplexMerchantZRTOrders", string.Empty); 
		// An empty value splits into one empty entry, which fails the two-part check, so the
		// result is an empty list.
		var orderStrings = realizedDictValue.Split(',');
		if (orderStrings != null)
		{
			var dictionary = SVProtoDatabase.GetSODictionaryByType<ProtoInventoryItem>(true);
			for(int i=0; i < orderStrings.Length; i++)
			{
				var orderParams = orderStrings[i].Split(':');
				if (orderParams == null || orderParams.Length != 2)
				{
					continue;
				}
				
				int parsedCount = 1;
				if (dictionary.ContainsKey(orderParams[0]) && int.TryParse(orderParams[1], out parsedCount))
				{
					zrtOrderList.Add(new Order(orderParams[0], parsedCount));
				}
			}
		}
		return zrtOrderList;
	}
	
	private void TryShowIntroDialog()
	{
		if(_introDialogSeen)
		{
			return;
		}
		// Started by name, so a later call restarts the one waiting and the intro is queued once.
		StopCoroutine("QueueIntroDialog");
		StartCoroutine("QueueIntroDialog");
	}
	
	/// <summary>
	/// Waits 10 seconds, then polls once a second until no dialog is queued or open, so the intro
	/// does not interrupt another dialog.
	/// </summary>
	private IEnumerator QueueIntroDialog()
	{
		yield return new WaitForSeconds(10);
		
		// If either manager is missing, the coroutine ends without marking the intro seen, so a
		// later Initialize tries again.
		if (SVSingletonBehaviour<DialogManager>.Instance == null || SVUIManager.Instance == null)
		{
			yield break;

		}
		while(SVSingletonBehaviour<DialogManager>.Instance.AnyQueuedDialogs() || SVUIManager.Instance.AnyOpenDialogs())
		{
			yield return new WaitForSeconds(1);
		}
		
		try
		{		
			SVSingletonBehaviour<DialogManager>.Instance.QueueDialogByName(_kIntroPrefabName, delegate(SVDialog dialog)
			{
				// Unity's overloaded null check catches a merchant destroyed before the dialog
				// opened. The intro is marked seen only after a matching dialog component is set
				// up.
				if (this != null && dialog != null)
				{
					ComplexMerchantIntro complexMerchantDialog = dialog.GetComponent<ComplexMerchantIntro>();
					if (complexMerchantDialog != null)
					{
						complexMerchantDialog.Setup(this);
						_introDialogSeen = true;
						SVGameManager.SaveGameProgress();
					}
				}
			});
		}
		catch (Exception)
		{
		}
	}
	
	/// <summary>
	/// Despite the comment below, this is true as soon as any one parcel under the footprint is
	/// purchased, and false when no parcel is covered.
	/// </summary>
	public bool IsExpandedOnGameBoard()
	{
		// See if we've expanded all the land under our obstruction
		SVObstruction obstruction = gameObject.GetComponent<SVObstruction>();
		int landSizeX = 1;
		int landSizeZ = 1;
		if(obstruction != null)
		{
			landSizeX = obstruction.sizeX;
			landSizeZ = obstruction.sizeZ;
		}
		IEnumerable<string> coveredParcels = SVSingletonBehaviour<LandExpansionManager>.Instance.CoveredLandExpansions(base.transform.position, landSizeX, landSizeZ);

		foreach (string itemId in coveredParcels)
		{
			if (SVSingletonBehaviour<LandExpansionManager>.Instance.IsPurchased(itemId))
			{
				// for any covered parcel that we've purchased, return true immediately
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// True as soon as any covered parcel is no longer gloomed; a footprint covering no parcels
	/// counts as gloomed.
	/// </summary>
	private bool IsDegloomedOnGameboard()
	{
		// See if we've expanded all the land under our obstruction
		SVObstruction obstruction = gameObject.GetComponent<SVObstruction>();
		int landSizeX = 1;
		int landSizeZ = 1;
		if(obstruction != null)
		{
			landSizeX = obstruction.sizeX;
			landSizeZ = obstruction.sizeZ;
		}
		IEnumerable<string> coveredParcels = SVSingletonBehaviour<LandExpansionManager>.Instance.CoveredLandExpansions(base.transform.position, landSizeX, landSizeZ);
		
		foreach (string itemId in coveredParcels)
		{
			if (!SVSingletonBehaviour<LandExpansionManager>.Instance.IsGloomed(itemId))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Flags depend only on counts in the Currency inventory, so changes to other inventories are
	/// ignored.
	/// </summary>
	private void ResourceChangedCallback(string inventoryName, string itemName, int amount, int delta)
	{
		if (inventoryName == GameInventoryManager.Currency) 
		{
			RefreshFlags();
		}
	}
	
	/// <summary>
	/// Any tap opens the merchant dialog and reports the gesture handled; other gestures are passed
	/// on with false.
	/// </summary>
	public override bool OnTouch(SVGestureEvent gesture)
	{
		bool retVal = false;

		if(gesture is SVTapEvent)
		{
            ComplexMerchantDialog.Open(this);
			
			retVal = true;
		}
		
		return retVal;
	}

	public static ProtoComplexMerchantMatchupLevel GetRightMatchupLevel(ProtoComplexMerchant merchantData)
	{
		// Without tiers, a newly constructed level is returned, so callers always get a non-null
		// tier.
		if(merchantData == null || merchantData.matchupLevels == null || merchantData.matchupLevels.Length == 0)
		{
			return new ProtoComplexMerchantMatchupLevel();
		}
	
		int rightMatchupLevelIndex = 0;
		int playerLevel = SVSingletonBehaviour<SVLevelManager>.Instance.Level;
		// The tier is the last whose level the player has reached, the tiers in order; below the
		// first tier's level it is the first. With tiers at levels 10, 12 and 20, level 15 picks
		// index 1.
		for (int i = 1; i < merchantData.matchupLevels.Length && merchantData.matchupLevels[i].level <= playerLevel; i++)
		{
			rightMatchupLevelIndex = i;
		}
		
		return merchantData.matchupLevels[rightMatchupLevelIndex];
	}

    /// <summary>
    /// Awake treats a null result here as missing data and removes the component.
    /// </summary>
    public static ProtoComplexMerchant GetComplexMerchantData(string id)
    {
        ProtoComplexMerchant ret = SVProtoDatabase.GetDataByTypeAndId<ProtoComplexMerchant>(id);
        return ret;
    }
}
