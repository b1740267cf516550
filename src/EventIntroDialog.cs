using Wellezo.Zdk.ZLocalization;

/// <summary>
/// The screen that opens when a timed event starts. While it is open the event shows no other
/// intro or ending screen.
/// </summary>
public class EventIntroDialog : SVDialog
{
	public UILabel TitleLabel;

	private GameEvent _event;

	public void Setup(GameEvent ev)
	{
		_event = ev;
		if (TitleLabel != null)
		{
			TitleLabel.text = ZLoc.T("App", ev.EventName + "_intro");
		}
	}

	private void OnDestroy()
	{
		if (_event != null)
		{
			_event.DialogIsShowing = false;
		}
	}
}
