/*
 * Fills a tooltip with reward cells for the merchant bonus tiers and destroys it after a timer.
 * Setup reads the current tier from the MerchantBonusManager singleton: on the last tier only the
 * final grid is filled, otherwise the current and next tiers' loot tables fill two grids. Each
 * grid is cleared, filled with up to MaxShownRewards cells, then repositioned.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Wellezo.Zdk.ZLocalization;

public class MerchantBonusMeterRewardTooltip : MonoBehaviour
{
	//update to match any prefab changes
	public GameObject FinalMode;
	public UIGrid FinalRewardsGrid;
	
	//update to match any prefab changes
	public GameObject NormalMode;
	public UIGrid CurrentRewardsGrid;
	public UIGrid NextRewardsGrid;
	
	public MerchantBonusMeterRewardCell RewardCellPrefab;
	public int MaxShownRewards = 5;
	
	/// <summary>
	/// The coroutine waits the tooltip's original AutoDismissInterval, while the tooltip's own
	/// interval is raised by one second.
	/// </summary>
	void Start()
	{
		gameObject.SetActive(true);
		SVTooltip tooltip = gameObject.GetComponent<SVTooltip>();
		if(tooltip != null)
		{
			float delay = tooltip.AutoDismissInterval;
		    StartCoroutine(SelfDestruct(delay));
		    tooltip.AutoDismissInterval = delay + 1f;
		}
	}
	
	public void Setup()
	{
		ProtoMerchantBonus data = MerchantBonusManager.GetData();
		// Nothing changes when data is missing or the tier is past the last one; e.g. with 3
		// tiers, tier 2 is final mode and tier 1 shows tiers 1 and 2.
		if(data == null || data.tiers == null || data.tiers.Length == 0 || SVSingletonBehaviour<MerchantBonusManager>.Instance.CurrentTier > data.tiers.Length - 1)
			return;
		
		bool finalMode = SVSingletonBehaviour<MerchantBonusManager>.Instance.CurrentTier == data.tiers.Length - 1;
		
		FinalMode.SetActive(finalMode);
		NormalMode.SetActive(!finalMode);
		
		if(finalMode)
		{
			SetupUIGrid(FinalRewardsGrid, data.tiers[SVSingletonBehaviour<MerchantBonusManager>.Instance.CurrentTier].lootTableId);
		}
		else
		{
			SetupUIGrid(CurrentRewardsGrid, data.tiers[SVSingletonBehaviour<MerchantBonusManager>.Instance.CurrentTier].lootTableId);
			SetupUIGrid(NextRewardsGrid, data.tiers[SVSingletonBehaviour<MerchantBonusManager>.Instance.CurrentTier + 1].lootTableId);
		}
	}
	
	private void SetupUIGrid(UIGrid grid, string lootTableId)
	{
		ClearGrid(grid);
		
		//shows first x items from loot table in expected order
		int count = 0;
		Dictionary<string, int> rewards = SVSingletonBehaviour<LootTableManager>.Instance.GetPotentialRewards(lootTableId, null);
		foreach(var pair in rewards)
		{
			//break out if we have enough items to show
			if(count >= MaxShownRewards)
				break;
			
			// A cell whose item is not in the database destroys itself but still counts toward the
			// limit.
			float dropRate = SVSingletonBehaviour<LootTableManager>.Instance.GetDropRate(lootTableId, pair.Key, null);
			
			MerchantBonusMeterRewardCell cell = NGUITools.AddChild(grid.gameObject, RewardCellPrefab.gameObject).GetComponent<MerchantBonusMeterRewardCell>();
			cell.Setup(pair.Key, dropRate, pair.Value);
			
			++count;
		}
		
		grid.Reposition();
	}
	
	private void ClearGrid(UIGrid grid)
	{
		// Detaching child 0 each pass lowers childCount, so the loop ends.
		while(grid.transform.childCount > 0)
		{
			Transform transform = grid.transform.GetChild(0);
			transform.parent = null; //remove from the grid immediately to recalc layout
			NGUITools.Destroy(transform.gameObject);
		}
	}
	
	private IEnumerator SelfDestruct(float time)
	{
	    yield return new WaitForSeconds(time);
	    Destroy(gameObject);
	}
}
