using UnityEngine;

/// <summary>
/// Shows the messages of the day: once the game has loaded, the card of each message whose time
/// it is, one after another.
/// </summary>
public class MotdManager : SVSingletonBehaviour<MotdManager>
{
	private void Awake()
	{
		SVEngineNotifications.GameDidLoad += OnGameDidLoad;
	}

	private void OnDestroy()
	{
		SVEngineNotifications.GameDidLoad -= OnGameDidLoad;
	}

	private void OnGameDidLoad()
	{
		long now = SVTime.OverriddenCurrentUnix();
		foreach (ProtoMotd motd in SVProtoDatabase.GetSODictionaryByType<ProtoMotd>().Values)
		{
			if (now >= motd.startTimestamp && now < motd.endTimestamp)
			{
				SVSingletonBehaviour<DialogManager>.Instance.QueueDialogByName(motd.prefabName, delegate(SVDialog dialog)
				{
					IMotdData card = dialog == null ? null : dialog.GetComponent<IMotdData>();
					if (card != null)
					{
						card.MotdData = motd;
						card.InitMotd();
					}
				});
			}
		}
	}
}
