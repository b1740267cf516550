using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The boosts the player holds: each item with its count. Picking one calls onSelect with it and
/// closes the dialog.
/// </summary>
public class BoostInventoryDialog : SVDialog
{
	public UILabel ItemsLabel;

	private List<ProtoInventoryItem> _items = new List<ProtoInventoryItem>();
	private Action<ProtoInventoryItem> _onSelect;

	public void Setup(List<ProtoInventoryItem> items, Action<ProtoInventoryItem> onSelect)
	{
		_items = items;
		_onSelect = onSelect;
		ItemsLabel.text = string.Join(", ", items.Select(item => GameInventoryManager.Instance.GetCount(GameInventoryManager.Currency, item.id) + " " + item.id).ToArray());
	}

	public void Select(int index)
	{
		SVUIManager.Instance.CloseDialog(gameObject);
		if (_onSelect != null)
		{
			_onSelect(_items[index]);
		}
	}
}
