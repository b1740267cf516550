using System;

/// <summary>
/// Offers to buy what the player lacks for a purchase with premium currency, at a cost: the buy
/// button calls onBuy, the cancel button onCancel, and either closes the dialog.
/// </summary>
public class BuyThroughDialog : SVDialog
{
	public UILabel TitleLabel;
	public UILabel BodyLabel;
	public UILabel BuyLabel;
	public UILabel CostLabel;
	public SVButtonCallDelegate BuyButton;
	public SVButtonCallDelegate CancelButton;

	public static BuyThroughDialog Open(string title, string body, string buyText, string cost, Action onBuy, Action onCancel)
	{
		BuyThroughDialog dialog = SVUIManager.Instance.OpenCustomDialog<BuyThroughDialog>();
		dialog.TitleLabel.text = title;
		dialog.BodyLabel.text = body;
		dialog.BuyLabel.text = buyText;
		dialog.CostLabel.text = cost;
		dialog.BuyButton.Clicked += button => dialog.Choose(onBuy);
		dialog.CancelButton.Clicked += button => dialog.Choose(onCancel);
		return dialog;
	}

	private void Choose(Action choice)
	{
		SVUIManager.Instance.CloseDialog(gameObject);
		if (choice != null)
		{
			choice();
		}
	}
}
