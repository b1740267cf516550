/// <summary>
/// The holidays: the timed events of the data as the holiday screens see them. A holiday that has
/// ended sells off its items, and is then finished.
/// </summary>
public class HolidayManager : SVSingletonBehaviour<HolidayManager>
{
	public static bool IsHolidayPopupUp { get; set; }

	public long GetCurrentTime()
	{
		return SVTime.OverriddenCurrentUnix();
	}

	public long GetEventStartTime(string holidayName)
	{
		return GameEvent.GetStartTime(holidayName);
	}

	/// <summary>
	/// Shows the holiday's intro screen again.
	/// </summary>
	public void ShowIntroDialog(string holidayName)
	{
		ProtoGameEvent data = GameEvent.GetData(holidayName);
		if (data != null && !string.IsNullOrEmpty(data.introDialog))
		{
			SVSingletonBehaviour<DialogManager>.Instance.QueueDialogByName(data.introDialog, null);
		}
	}

	public T GetData<T>(string holidayName) where T : class
	{
		return SVProtoDatabase.GetDataByTypeAndId<T>(holidayName);
	}

	/// <summary>
	/// The soft currency that selling the holiday's items gives; with testOnly nothing is sold.
	/// </summary>
	public int SellTimedEventItems(string holidayName, string statName, bool testOnly)
	{
		ProtoGameEvent data = GameEvent.GetData(holidayName);
		if (data == null)
		{
			return 0;
		}
		GameEvent ev = new GameEvent(data);
		int earned = ev.SellEventItems(statName, testOnly);
		ev.OnDestroy();
		return earned;
	}

	public void SetFinished(string holidayName)
	{
		GameEvent.SetSold(holidayName);
	}
}
