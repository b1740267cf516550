using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A treasure chest that pops out onto the map; a tap opens it and gives the player its currency
/// once.
/// </summary>
public class TreasureChestController : SVTouchBehavior
{
	public Dictionary<string, int> currency = new Dictionary<string, int>();

	private bool _opened;

	public void PopFromLocation(Vector3 location, Vector3 offset)
	{
		transform.position = location + offset;
	}

	public override bool OnTouch(SVGestureEvent gesture)
	{
		if (_opened || !(gesture is SVTapEvent))
		{
			return false;
		}
		_opened = true;
		foreach (KeyValuePair<string, int> pair in currency)
		{
			GameInventoryManager.Instance.Add(GameInventoryManager.Currency, pair.Key, pair.Value, "treasure_chest");
		}
		Object.Destroy(gameObject);
		return true;
	}
}
