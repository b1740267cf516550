using Wellezo.Zdk.ZLocalization;

/// <summary>
/// The screen that opens when a module of a timed event ends or is completed.
/// </summary>
public class EventModuleEndingDialog : SVDialog
{
	public UILabel TitleLabel;

	public void Setup(GameEvent ev, GameEventModule module)
	{
		if (TitleLabel != null)
		{
			TitleLabel.text = ZLoc.T("App", module.Name + "_ending");
		}
	}
}
