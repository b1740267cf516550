/*
 * On a tap, clones the chest prefab, fills its currency from the paired id and amount lists, and
 * pops it from this object's position.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnTreasureChest : SVTouchBehavior
{
	public TreasureChestController chestPrefab; 
	public List<string> currencyIds;
    public List<int> currencyAmounts;
	
	public override bool OnTouch (SVGestureEvent gesture)
	{
		
		if(gesture is SVTapEvent)
		{
			if (chestPrefab != null) {
				TreasureChestController chest = (Object.Instantiate (chestPrefab.gameObject) as GameObject).GetComponent<TreasureChestController> ();
				for (int i = 0; i < currencyIds.Count; i++) {
					// Amounts are matched to ids by index.
					chest.currency.Add (currencyIds [i], currencyAmounts [i]);
				}
				chest.PopFromLocation (transform.position, Vector3.zero);
			}
		}
		
		return false;
	}
}
