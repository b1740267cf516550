using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wellezo.Zdk.ZLocalization;

/// <summary>
/// The complex merchant's orders: single orders and match-ups (several items at once). Filling one
/// takes its items, pays their worth in soft currency (a match-up more, by its level's
/// plusAmount), moves the bonus meter on, and brings a new order in its place; without the items
/// it is refused and nothing is taken. Each order has its button, shown while the order is there,
/// and the bonus meter's button shows its rewards.
/// </summary>
public class ComplexMerchantDialog : SVDialog
{
	public UILabel OrdersLabel;
	public GameObject BonusTooltipAnchor;
	public GameObject BonusTooltipPrefab;
	public SVButtonCallDelegate[] ZRTOrderButtons;
	public SVButtonCallDelegate[] MatchupOrderButtons;
	public SVButtonCallDelegate BonusButton;

	private ComplexMerchantBehavior _merchant;

	public static ComplexMerchantDialog Open(ComplexMerchantBehavior merchant)
	{
		ComplexMerchantDialog dialog = SVUIManager.Instance.OpenCustomDialog<ComplexMerchantDialog>();
		dialog._merchant = merchant;
		for (int i = 0; i < dialog.ZRTOrderButtons.Length; i++)
		{
			int index = i;
			dialog.ZRTOrderButtons[i].Clicked += button => dialog.FillZRTOrder(index);
		}
		for (int i = 0; i < dialog.MatchupOrderButtons.Length; i++)
		{
			int index = i;
			dialog.MatchupOrderButtons[i].Clicked += button => dialog.FillMatchupOrder(index);
		}
		dialog.BonusButton.Clicked += button => dialog.ShowBonusTooltip();
		dialog.Refresh();
		return dialog;
	}

	private void Refresh()
	{
		IEnumerable<string> single = _merchant.ZRTOrders.Select(o => o.Count + " " + o.ItemId);
		IEnumerable<string> matchups = _merchant.MatchupOrders.Select(m => string.Join(" + ", m.orders.Select(o => o.count + " " + o.itemId).ToArray()));
		OrdersLabel.text = string.Join("\n", single.Concat(matchups).ToArray());
		for (int i = 0; i < ZRTOrderButtons.Length; i++)
		{
			ZRTOrderButtons[i].gameObject.SetActive(i < _merchant.ZRTOrders.Count);
		}
		for (int i = 0; i < MatchupOrderButtons.Length; i++)
		{
			MatchupOrderButtons[i].gameObject.SetActive(i < _merchant.MatchupOrders.Count);
		}
	}

	public bool FillZRTOrder(int index)
	{
		ComplexMerchantBehavior.Order order = _merchant.ZRTOrders[index].order;
		if (!Fill(new[] { order }, 0f))
		{
			return false;
		}
		_merchant.RefreshZRTOrder(index);
		Refresh();
		return true;
	}

	public bool FillMatchupOrder(int index)
	{
		float plus = ComplexMerchantBehavior.GetRightMatchupLevel(_merchant.ComplexMerchantData).plusAmount;
		if (!Fill(_merchant.MatchupOrders[index].orders, plus))
		{
			return false;
		}
		_merchant.RefreshMatchupOrder(index);
		Refresh();
		return true;
	}

	private bool Fill(IEnumerable<ComplexMerchantBehavior.Order> orders, float plusAmount)
	{
		SVTransaction transaction = GameInventoryManager.Instance.BeginTransaction("complex_merchant/" + _merchant.ComplexMerchantData.id);
		int worth = 0;
		foreach (ComplexMerchantBehavior.Order order in orders)
		{
			transaction.Debit(order.itemId, order.count);
			ProtoInventoryItem item = ItemManager.Instance.GetItem(order.itemId);
			worth += (item == null ? 0 : item.sellPrice) * order.count;
		}
		string currency = (string)SVProtoDatabase.GetSetting("SoftCostCurrency");
		transaction.Credit(currency, (int)(worth * (1f + plusAmount)));
		if (!transaction.Commit())
		{
			ToasterHelper.ShowInfoToaster(ZLoc.T("Dialogs", "ComplexMerchant_NotEnough"));
			return false;
		}
		SVSingletonBehaviour<MerchantBonusManager>.Instance.AddProgress();
		return true;
	}

	/// <summary>
	/// Shows the bonus meter's rewards, now and at the next tier.
	/// </summary>
	public void ShowBonusTooltip()
	{
		SVTooltip tooltip = SVTooltip.AddTooltip(BonusTooltipAnchor, BonusTooltipPrefab, string.Empty);
		tooltip.GetComponent<MerchantBonusMeterRewardTooltip>().Setup();
	}
}
