using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The device notifications (reminders) the game has asked the device to send, by kind and id.
/// </summary>
public class NotificationManager : SVSingletonBehaviour<NotificationManager>
{
	private readonly Dictionary<string, NotificationItem> _localNotifications = new Dictionary<string, NotificationItem>();

	public bool HasLocalNotification(NotificationSubtype subtype, string id)
	{
		return _localNotifications.ContainsKey(subtype + "/" + id);
	}

	public void AddLocalNotification(NotificationSubtype subtype, int badgeCount, string id, string text, long triggerTimeSeconds, NotificationAggregation aggregation, string sound, string action)
	{
		_localNotifications[subtype + "/" + id] = new NotificationItem { triggerTimeSeconds = triggerTimeSeconds };
		Debug.Log("Notification " + id + " at " + triggerTimeSeconds + ": " + text);
	}
}
