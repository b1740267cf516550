using Wellezo.Zdk.ZLocalization;

/// <summary>
/// The complex merchant's introduction, shown once.
/// </summary>
public class ComplexMerchantIntro : SVDialog
{
	public UILabel TextLabel;

	public void Setup(ComplexMerchantBehavior merchant)
	{
		TextLabel.text = ZLoc.T("Dialogs", "ComplexMerchant_Intro");
	}
}
