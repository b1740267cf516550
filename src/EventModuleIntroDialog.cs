using Wellezo.Zdk.ZLocalization;

/// <summary>
/// The screen that opens when a module of a timed event starts.
/// </summary>
public class EventModuleIntroDialog : SVDialog
{
	public UILabel TitleLabel;

	public void Setup(GameEvent ev, GameEventModule module)
	{
		if (TitleLabel != null)
		{
			TitleLabel.text = ZLoc.T("App", module.Name + "_intro");
		}
	}
}
