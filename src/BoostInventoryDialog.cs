using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The boosts the player holds: each item with its count.
/// </summary>
public class BoostInventoryDialog : SVDialog
{
	public UILabel ItemsLabel;

	public void Setup(List<ProtoInventoryItem> items, Action<ProtoInventoryItem> onSelect)
	{
		ItemsLabel.text = string.Join(", ", items.Select(item => GameInventoryManager.Instance.GetCount(GameInventoryManager.Currency, item.id) + " " + item.id).ToArray());
	}
}
