/// <summary>
/// The tabs of the event center.
/// </summary>
public static class EventCenterTabs
{
	public enum Tabs
	{
		OVERVIEW
	}
}
