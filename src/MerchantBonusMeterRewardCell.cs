/*
 * Shows one possible reward in a grid cell: item icon, drop-chance meter tinted by rate, and
 * amount; an item id not in the database removes the cell.
 */
using UnityEngine;

public class MerchantBonusMeterRewardCell : MonoBehaviour
{
	public UISprite Icon;
	public UISlider LuckMeter;
	public UISprite LuckColor;
	public UILabel AmountLabel;
	
	public float Scale = .65f;
	
	public void Setup(string itemId, float dropRate, int amount)
	{
		var itemDict = SVProtoDatabase.GetSODictionaryByType<ProtoInventoryItem>(true);
		ProtoInventoryItem item;
		
		if(itemDict.TryGetValue(itemId, out item) == false)
		{
			// The cell leaves the grid at once and goes, so no empty cell is laid out.
			transform.parent = null;
			Destroy(gameObject);
			return;
		}
		
		Icon.SetSpriteWithoutResizing(item.icon);
		LuckMeter.sliderValue = dropRate;
		
		// Rates above 0.66 blend yellow to green, e.g. 0.83 gives (0.83 - 0.66) / 0.33, about
		// 0.52; rates up to 0.33 stay red.
		if(dropRate > .66f)
			LuckColor.color = Color.Lerp(Color.yellow, Color.green, (dropRate - .66f) / .33f);
		else if(dropRate > .33f)
			LuckColor.color = Color.Lerp(Color.red, Color.yellow, (dropRate - .33f) / .33f);
		else
			LuckColor.color = Color.red;
		
		AmountLabel.text = "+" + amount;
		
		gameObject.transform.localScale = new Vector3(Scale, Scale, 1f);
	}
}
