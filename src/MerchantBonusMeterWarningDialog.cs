/*
 * Dialog that shows a bonus meter level before and after a change, using one localized string for
 * both labels.
 */
using UnityEngine;
using Wellezo.Zdk.ZLocalization;

public class MerchantBonusMeterWarningDialog : MonoBehaviour
{
	private const string _kBonusMeterLevel = "Merchant_BonusMeter_Level";
	
	public UILabel BeforeLevel;
	public UILabel AfterLevel;
	
	public void Setup(int beforeLevel, int afterLevel)
	{
		// Levels arrive zero-based and are shown one-based, so 0 reads as 1.
		BeforeLevel.text = ZLoc.T2("Dialogs", _kBonusMeterLevel, new object[] {"level", (beforeLevel + 1).ToString() });
		AfterLevel.text = ZLoc.T2("Dialogs", _kBonusMeterLevel, new object[] {"level", (afterLevel + 1).ToString() });
	}
	
	private void OnContinueButtonClick()
	{
		SVUIManager.Instance.CloseDialog(gameObject, false);
	}
}
