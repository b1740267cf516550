using Wellezo.Zdk.ZLocalization;

/// <summary>
/// The screen that opens when a timed event ends; where the event sells its leftover items, its
/// prefab carries the HolidayExpiration that sells them. While it is open the event shows no
/// other intro or ending screen.
/// </summary>
public class EventEndingDialog : SVDialog
{
	public UILabel TitleLabel;

	private GameEvent _event;

	public void Setup(GameEvent ev, bool sellItems)
	{
		_event = ev;
		if (TitleLabel != null)
		{
			TitleLabel.text = ZLoc.T("App", ev.EventName + (sellItems ? "_ending_sell" : "_ending"));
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
