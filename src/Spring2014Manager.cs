using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using ProtoBuf;

/// <summary>
/// The in game manager that runs all the logic and routines for the spring2014 event to work 
/// </summary>
public class Spring2014Manager : SVSingletonBehaviour<Spring2014Manager>, IUserBlobCallbacks2 {

	private const string kLogGroup = "Spring2014Manager";
    private const string ADAPTIVE_TUNING_EXPERIMENT_NAME = "castlem_adaptive_tuning";
    private const string BUCKET_OVERRIDE_EXPERIMENT_NAME = "castlem_spring_bucket_override";
    private const string BONUS_HERO_MARKETING_EXPERIMENT_NAME = "castlem_spring2014_reddragon_marketing";
    public const int REDDRAGON_MINIMUM_LEVEL = 20;
    [HideInInspector] public const string kRewardHero = "HouseBabyPurpleDragon_01";

	private const string BUCKET_HATCH_COUNT_SETTING_NAME = "BucketHatchCounts";
	private const string BUCKET_BASELINE_SETTING_NAME = "BucketBaseline";
    private const string REBUCKET_TIMESPAN_SETTING_NAME = "RebucketTimespan";
    private const string REBUCKET_TOTAL_TIME_SETTING_NAME = "RebucketTotalTime";

	private const string FIRST_HATCH_LOOT_TABLE_NAME = "Spring2014_First_Hatch_loot";
	private const string BUCKET_LOOT_TABLE_NAME = "Spring2014_Bucket_##_Table";
    private const string HERO_WON_LOOT_TABLE_NAME = "Spring2014_Bucket_Hero_Table";
	private const string RECIPE_ITEM_NAME_FORMAT = "SPRING2014_Recipe_Week";
	private const int kHatchRecipeDurationSeconds = 604800;
	private const int kNumWeeksInEvent = 5;

    private const string eventName = "Spring2014";
    private const string holidayBuildingName = "BunnyNest_01";
    private const string HERO_NAME = "HouseBabyPurpleDragon_01";
	

	private SODictionary<int> _loot;
	private List<long> _hatchTimestamps = new List<long>();
	private int _currentBucketAssignment;
	private int _previousBucketAssignment;
	private long _lastBucketChangeTimestamp;
    private List<int> _bucketHatchCounts = new List<int>();

	private float _randomRoll1;
	private float _randomRoll2;

	/// <summary>
	/// 3024000 seconds is 5 weeks of 604800; overwritten by the RebucketTotalTime setting when it
	/// parses.
	/// </summary>
	private int _rebucketTotalTime = 3024000; // 5 weeks worth of looking back
	private int _rebucketTimespan = kHatchRecipeDurationSeconds; // one week

	#region Unity Methods and Overrides

	public void Awake ()
	{
		SVSingletonBehaviour<SVGameManager>.Instance.RegisterComponentForUserBlob(this);
	}

	protected void Start ()
	{
		string bucketHatchCounts = (string)SVProtoDatabase.GetSetting (BUCKET_HATCH_COUNT_SETTING_NAME);
		string bucketBaselineString = (string)SVProtoDatabase.GetSetting (BUCKET_BASELINE_SETTING_NAME);
		string rebucketTimespan = (string)SVProtoDatabase.GetSetting (REBUCKET_TIMESPAN_SETTING_NAME);
        string rebucketTotalTime = (string)SVProtoDatabase.GetSetting(REBUCKET_TOTAL_TIME_SETTING_NAME);

		// Parse the bucket hatch counts
		if (bucketHatchCounts != null && !bucketHatchCounts.Equals(string.Empty))
		{
			string[] bucketHatchCountStrings = bucketHatchCounts.Split(',');
			foreach(string hatchCountString in bucketHatchCountStrings)
			{
				int hatchCount = 0;
				if(Int32.TryParse(hatchCountString, out hatchCount))
				{
					_bucketHatchCounts.Add (hatchCount);
				}
			}
		}
		
		// A missing or bad setting keeps the field's default.
		int parsed;
		if (Int32.TryParse (bucketBaselineString, out parsed))
			_currentBucketAssignment = parsed;
		if (Int32.TryParse (rebucketTimespan, out parsed))
			_rebucketTimespan = parsed;
		if (Int32.TryParse(rebucketTotalTime, out parsed))
			_rebucketTotalTime = parsed;

		SVEngineNotifications.GameDidLoad += OnGameDidLoad;
	}

	private void OnDestroy()
	{
		SVEngineNotifications.GameDidLoad -= OnGameDidLoad;
	}
	#endregion

	protected virtual void OnGameDidLoad ()
	{
	}

    public bool IsInBonusHeroMarketingExperiment()
    {
        int experimentVariant = ExperimentManager.GetExperimentVariant(BONUS_HERO_MARKETING_EXPERIMENT_NAME);
        return experimentVariant > 0;
    }

	public void UpdateBucketAssignment ()
	{
		// Determine current dynamic bucket assignment
		int variant = ExperimentManager.GetExperimentVariant(ADAPTIVE_TUNING_EXPERIMENT_NAME);
        int overrideVariant = ExperimentManager.GetExperimentVariant(BUCKET_OVERRIDE_EXPERIMENT_NAME);

        // if we're participating in in the anything but the zero variant, that overrides Bucket progression tuning
        if(overrideVariant > 0)
        {
            // if there's more that 5 overrides, the higher variants just go back to 5
            if(overrideVariant > _bucketHatchCounts.Count + 1)
            {
                overrideVariant = _bucketHatchCounts.Count + 1;
            }
            _currentBucketAssignment = overrideVariant - 1;
        }
		// if variant is 0 or 1, no need to do a bucket assignment
		else if(variant != 0 && variant !=1)
		{
			if(_lastBucketChangeTimestamp == 0)
			{
				// The first adjustment measures from the event start; variant 3 measures from now
				// instead.
				_lastBucketChangeTimestamp = SVSingletonBehaviour<HolidayManager>.Instance.GetEventStartTime(eventName);
				// variant 3 is testing starting at second bucket right away
				if(variant == 3)
				{
					_lastBucketChangeTimestamp = SVTime.OverriddenCurrentUnix();
				}
			}
			long secondsSinceLastBucketAdjustment = SVTime.OverriddenCurrentUnix() - _lastBucketChangeTimestamp;
			// variant 3 is testing starting at second bucket right away
			if(variant == 3)
			{
				// Variant 3 forces a re-bucket on every call.
				secondsSinceLastBucketAdjustment = _rebucketTimespan + 1;
			}
			if(secondsSinceLastBucketAdjustment > _rebucketTimespan)
			{
				// each week needs to start from 0 hatches
				_lastBucketChangeTimestamp += _rebucketTimespan;
				
				// now do the checks to see which bucket assignment we might be in.
				long since = SVTime.OverriddenCurrentUnix() - secondsSinceLastBucketAdjustment;
				int hatchesPerWeek = _hatchTimestamps.Count(t => t >= since); // from the timestamps.
				// Scales the hatches since the last adjustment to the total window, e.g. 10 hatches
				// over 302400 seconds with 3024000 total gives 100.
				int hatchesPerHatchTime = (int)((long)hatchesPerWeek * _rebucketTotalTime / (secondsSinceLastBucketAdjustment));

				int newBucket = 0;
				foreach(int hatchesPerBucketTier in _bucketHatchCounts)
				{
					// Counts the ascending tier thresholds exceeded; the first one not exceeded
					// stops the count.
					if(hatchesPerHatchTime > hatchesPerBucketTier)
					{
						newBucket++;
						continue;
					}
					break;
				}

                // Adaptive tuning has two directions -- right now we support bringing the person down or back up.
				if(newBucket != _currentBucketAssignment)
                {
                    // Moves at most one bucket per adjustment, towards the target tier.
                    _currentBucketAssignment += (newBucket < _currentBucketAssignment) ? -1 : 1;
                }
			}
		}
	}

	public SODictionary<int> PerformHatch()
	{

		string hardCostCurrency = (string)SVProtoDatabase.GetSetting ("HardCostCurrency");

		ProtoInventoryItem recipeToHatch = GetCurrentWeekRecipe();

		int cost = 0;

		// Hatch costs are deducted before any loot is rolled, and only once even if the loop
		// re-rolls.
		GameInventoryManager.Instance.DeductRequirements(recipeToHatch.purchaseCosts, GameInventoryManager.Currency, "buythrough_resources/spring2014_egg_hatch/"+_currentBucketAssignment, ref cost);

		if(cost > 0) 
		{
			SVSingletonBehaviour<StatManager>.Instance.TrackEconomy(-cost, 
			                                         hardCostCurrency, 
			                                         "outflow", 
			                                         "spring2014", 
			                                         "buyout", 
			                                         recipeToHatch.id
			                                         );
		}

		_loot = new SODictionary<int>();
		_previousBucketAssignment = _currentBucketAssignment;
		string lootTableName = string.Empty;

		var lootTables = SVProtoDatabase.GetSODictionaryByType<ProtoLootTable>();
		ProtoLootTable currentLootTable = null;
		string itemWon = string.Empty;
		int amountWon = 0;
		_randomRoll1 = -1.0f;
		_randomRoll2 = -1.0f;
		int userLevel = SVSingletonBehaviour<SVLevelManager>.Instance.Level;


		// each pick for loot can potentially fail (maxed out flag or item). If we fail we re-roll the whole loot loop.
		do {
			// Check if this is the first hatch by checking if we have any hatch timestamps at all
			if (_hatchTimestamps.Count == 0)
			{
				lootTableName = FIRST_HATCH_LOOT_TABLE_NAME;
			}
			else 
			{	
                if (IsInBonusHeroMarketingExperiment() && userLevel >= REDDRAGON_MINIMUM_LEVEL && 
                     HasUnlockedOrPlacedItem(HERO_NAME))
                {
                    lootTableName = HERO_WON_LOOT_TABLE_NAME;
                }
                else
                {
				    UpdateBucketAssignment();
				    // resolve the next bucket loot table
				    lootTableName = BUCKET_LOOT_TABLE_NAME.Replace("##", _currentBucketAssignment.ToString("d2"));
                }

                // random item selection
				if (lootTables.TryGetValue(lootTableName, out currentLootTable))
				{
					PickRandomLoot (currentLootTable, out itemWon, out amountWon, out _randomRoll1);
					_loot[itemWon] = amountWon;
				}

                // move on to the next level random loot table
				lootTableName = itemWon;
				if (lootTables.TryGetValue(lootTableName, out currentLootTable))
				{
					PickRandomLoot(currentLootTable, out itemWon, out amountWon, out _randomRoll2);
				}

				// Move on to second random loot table
				lootTableName = itemWon;
			}
			
			// Loot Table found, assign fixed loot if any
			if (lootTables.TryGetValue(lootTableName, out currentLootTable))
			{
				// Fixed drops from the final table replace any randomly rolled loot.
				_loot = GetFixedLoot (currentLootTable);
			}

			if(_loot.Count > 0) 
			{
				var transaction = GameInventoryManager.Instance.BeginTransaction("reward/spring2014_egg_hatch/"+_currentBucketAssignment);
				// Iterate Loot Dict 
				foreach(var lootKvp in _loot)
				{
					// When no item was named, the first loot key is reported as the item won.
					if(string.IsNullOrEmpty(itemWon)) 
					{
						itemWon = lootKvp.Key;
					}
					var mill = SVProtoDatabase.GetDataByTypeAndId<ProtoMill>(lootKvp.Key);
					if(mill != null) 
					{
						var currentGroupLimit = GameInventoryManager.Instance.GetFlag(mill.groupName);
						if (currentGroupLimit < mill.groupLimit) 
						{
							currentGroupLimit++;
							GameInventoryManager.Instance.SetFlag(mill.groupName, currentGroupLimit);
						} 
						else // group has reached limit, clear loot so we continue to roll until we get something else
						{
							_loot.Clear();
							break;
						}
					}
					else 
					{
						transaction.Credit(lootKvp.Key, lootKvp.Value);
					}		
				}
				// Commits even if loot was cleared; group flags already raised in this pass stay
				// raised.
				transaction.Commit();
			}

		} while (_loot.Count == 0);

		// Add current time to the hatch timestamps list
		_hatchTimestamps.Add(SVTime.OverriddenCurrentUnix());

		SVGameNotifications.RaiseSpinComplete("spring2014", itemWon, _currentBucketAssignment);
		return _loot;
	}

	public void DisplayDebugDialog(System.Action callback = null)
	{	
		if (callback != null)
		{
			callback();
		}
	}

	public void PickRandomLoot (ProtoLootTable lootTable, out string item, out int amount, out float randomRoll)
	{
		float totalDropChance = 0.0f;
		item = string.Empty;
		amount = 0;
		randomRoll = 0.0f;

		List<ProtoRandomLootInfo> possibleLoot = new List<ProtoRandomLootInfo>();

		if(lootTable.randomDrops.Length > 0)
		{
			foreach(ProtoRandomLootInfo loot in lootTable.randomDrops)
			{
				var mill = SVProtoDatabase.GetDataByTypeAndId<ProtoMill>(loot.item);
				if(mill != null) 
				{
					var currentGroupLimit = GameInventoryManager.Instance.GetFlag(mill.groupName);
					if (currentGroupLimit >= mill.groupLimit)
					{
						// Capped items are excluded from the total, so the rest share the roll
						// proportionally.
						continue; // hit the limit on this item. don't count it in the rarity calc	
					}
				}

				possibleLoot.Add(loot);
				totalDropChance += loot.DropRate;
			}
		}
		
		// When every drop is capped or the table is empty, item stays empty and amount stays 0.
		if (totalDropChance > 0.0f)
		{
			// Get a random float between 0 to total drop rate
			randomRoll = UnityEngine.Random.Range(0.0f, totalDropChance);
			
			// Compare Random number against cumulative drop rate to find loot 
			float cumulativeDropRate = 0.0f;
			foreach(ProtoRandomLootInfo loot in possibleLoot)
			{
				cumulativeDropRate += loot.DropRate;
				// Weighted pick: rates 1 and 3 with a roll of 2.5 pick the second entry.
				if(cumulativeDropRate >= randomRoll)
				{
					item = loot.item;

					if(!loot.amountExpression.IsNullOrEmpty())
					{
						amount = loot.amountExpression.EvaluateOrDefault<int>(0);
					}
					else 
					{
						amount = loot.amount;
					}
					return;
				}
			}
		}
	}

	public SODictionary<int> GetFixedLoot (ProtoLootTable lootTable)
	{
		SODictionary<int> fixedLoot = new SODictionary<int>();

		if(lootTable.fixedDrops.Length > 0)
		{
			foreach(var loot in lootTable.fixedDrops)
			{
				if(loot.amountExpression.IsNullOrEmpty())
				{
					fixedLoot[loot.item] = loot.amount;
				}
				else 
				{
					fixedLoot[loot.item] = loot.amountExpression.EvaluateOrDefault<int>(0);
				}
			}
		}

		return fixedLoot;
	}

    public bool HasUnlockedOrPlacedItem(string itemName)
    {
        var item = SVProtoDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemName);
        if (item != null)
        {
            // A placed entity counts even when the item is not buyable or visible.
            if (SVEntitiesManager.GetWorldEntitiesByProtoId(itemName).Count > 0)
            {
                return true;
            }

            // A null expression counts as satisfied.
            if (item.buyableExpression == null || item.buyableExpression.EvaluateOrDefault<bool>(false))
            {
                if (item.visibleExpression == null || item.visibleExpression.EvaluateOrDefault<bool>(false))
                {
                    return true;
                }
            }
        }

        return false;
    }

    public bool HasUnlockedOrPlacedItem(ProtoData itemData)
    {
        return HasUnlockedOrPlacedItem(itemData.id);
    }
    
    public bool CanCollectRewardHero(string rewardHeroName)
    {
		IProtoMarketItem item = SVProtoDatabase.GetDataByTypeAndId<IProtoMarketItem>(rewardHeroName);
		if (item == null)
		{
            Debug.LogError("Spring2014Manager: can't find reward hero item named " + rewardHeroName);
            return false;
		}
		// Unlike HasUnlockedOrPlacedItem, null expressions are not tolerated here.
		return item.visibleExpression.EvaluateOrDefault<bool>(false) && item.buyableExpression.EvaluateOrDefault<bool>(false);
    }

    public int GetCurrentWeek()
    {
        int currentWeek = (int)(SVSingletonBehaviour<HolidayManager>.Instance.GetCurrentTime() - Convert.ToInt64(SVSingletonBehaviour<HolidayManager>.Instance.GetEventStartTime(eventName)));
        // Integer division floors before CeilToInt; 604800 seconds elapsed gives week 2, clamped
        // to 1 through 5.
        currentWeek = Mathf.CeilToInt(currentWeek / kHatchRecipeDurationSeconds) + 1;
        currentWeek = Mathf.Max(1, currentWeek);
        currentWeek = Mathf.Min(currentWeek, kNumWeeksInEvent);
        return currentWeek;
    }

    public ProtoInventoryItem GetCurrentWeekRecipe()
    {
        string itemName = RECIPE_ITEM_NAME_FORMAT + GetCurrentWeek();
        ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemName);
        if (item == null)
        {
            Debug.LogError("Spring2014CollectionDialog: could not find recipe item with name " + itemName);
        }
        // May return null; PerformHatch then fails when it reads the purchase costs.
        return item;
    }

	#region IUserBlobCallbacks2

	public Dictionary<string,object> GetBlobDataToSave()
	{
		Dictionary<string, object> blobData = new Dictionary<string, object>();
		blobData ["currentBucketAssignment"] = _currentBucketAssignment;
		blobData ["lastBucketChangeTimestamp"] = _lastBucketChangeTimestamp;
		// Stored as a copy, so later hatches do not alter a saved blob.
		blobData["hatchTimestamps"] = _hatchTimestamps.ToList();
		return blobData;
	}

	public void RestoreFromBlobData(Dictionary<string,object> blobData) {
		// Missing keys keep the current values, which may already hold the settings parsed in
		// Start.
		_currentBucketAssignment = blobData.GetOrDefault ("currentBucketAssignment", _currentBucketAssignment);
		_lastBucketChangeTimestamp = blobData.GetOrDefault ("lastBucketChangeTimestamp", _lastBucketChangeTimestamp);
		_hatchTimestamps = blobData.GetList<long> ("hatchTimestamps") ?? new List<long>();

	}
	#endregion
}
