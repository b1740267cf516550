/// <summary>
/// How device notifications due together are gathered into one.
/// </summary>
public enum NotificationAggregation
{
	None
}
