/// <summary>
/// A part of the game that makes the device notifications (reminders) it wants sent.
/// </summary>
public interface INotificationGenerator
{
	void GenerateNotifications();
}
