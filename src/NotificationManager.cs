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

	/// <summary>
	/// Sends a notification to another player's device (by the player's id on the vendor's
	/// network), in the player's language, through the vendor's notification server.
	/// </summary>
	public void PushNotification(string snzid, int appId, string locale, string title, string file, string key, Dictionary<string, object> placeholders, string sendkey, string action)
	{
		Debug.Log("Push notification to " + snzid + ": " + title + " " + Wellezo.Zdk.ZLocalization.ZLoc.T(file, key, placeholders));
	}

	public void AddLocalNotification(NotificationSubtype subtype, int badgeCount, string id, string text, long triggerTimeSeconds, NotificationAggregation aggregation, string sound, string action)
	{
		_localNotifications[subtype + "/" + id] = new NotificationItem { triggerTimeSeconds = triggerTimeSeconds };
		Debug.Log("Notification " + id + " at " + triggerTimeSeconds + ": " + text);
	}
}
