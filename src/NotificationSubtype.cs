/// <summary>
/// The kinds of the device notifications the game sends.
/// </summary>
public enum NotificationSubtype
{
	Others
}
