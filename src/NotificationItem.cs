/// <summary>
/// One device notification, due at triggerTimeSeconds.
/// </summary>
public class NotificationItem
{
	public long triggerTimeSeconds { get; set; }
}
