using System;

/// <summary>
/// Tells the player that they lack the premium currency for an item, from where they tried to
/// buy it. The game opens it whenever a purchase needs more premium currency.
/// </summary>
public class OutOfCurrencyDialog : SVDialog
{
	public UILabel BodyLabel;

	public static OutOfCurrencyDialog Open(string source, string itemId, Action onClose)
	{
		OutOfCurrencyDialog dialog = SVUIManager.Instance.OpenCustomDialog<OutOfCurrencyDialog>();
		dialog.BodyLabel.text = Wellezo.Zdk.ZLocalization.ZLoc.T("Dialogs", "OutOfCurrency_Body");
		dialog.CloseDelegate = onClose;
		UnityEngine.Debug.Log("Out of premium currency for " + itemId + " at " + source);
		return dialog;
	}
}
