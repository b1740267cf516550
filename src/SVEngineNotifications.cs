using System;
using UnityEngine;

/// <summary>
/// Events of the engine's side of the game.
/// </summary>
public static class SVEngineNotifications
{
	/// <summary>Raised once the player's saved progress has been restored.</summary>
	public static event Action GameDidLoad;

	/// <summary>Raised when the placement of an entity ends, with whether it was placed.</summary>
	public static event Action<GameObject, bool> PlacementDone;

	/// <summary>Raised when an entity of the land has loaded.</summary>
	public static event Action<GameObject> EntityDidLoad;

	public static void RaiseEntityDidLoad(GameObject entity)
	{
		if (EntityDidLoad != null)
		{
			EntityDidLoad(entity);
		}
	}

	/// <summary>Raised when the player has signed in, and whether it was automatic.</summary>
	public static event Action<Wellezo.Zdk.WellezoUsersession, bool> Authenticate;

	public static void RaiseAuthenticate(Wellezo.Zdk.WellezoUsersession session, bool automatic)
	{
		if (Authenticate != null)
		{
			Authenticate(session, automatic);
		}
	}

	/// <summary>Raised when the engine destroys every entity of the land.</summary>
	public static event Action OnDestroyAll;

	public static void RaisePlacementDone(GameObject entity, bool result)
	{
		if (PlacementDone != null)
		{
			PlacementDone(entity, result);
		}
	}

	public delegate void ResourceChangedHandler(string inventoryName, string itemName, int amount, int delta);

	/// <summary>Raised when the count of an item of an inventory changes, with its new count and
	/// the change.</summary>
	public static event ResourceChangedHandler ResourceChanged;

	public static void RaiseResourceChanged(string inventoryName, string itemName, int amount, int delta)
	{
		if (ResourceChanged != null)
		{
			ResourceChanged(inventoryName, itemName, amount, delta);
		}
	}

	/// <summary>Raised when the entity the player picks changes, with the one before and the one
	/// now.</summary>
	public static event Action<GameObject, GameObject> EntitySelect;

	public static void RaiseEntitySelect(GameObject oldEntity, GameObject newEntity)
	{
		if (EntitySelect != null)
		{
			EntitySelect(oldEntity, newEntity);
		}
	}

	/// <summary>Raised when a screen opens, and when it closes, with its name.</summary>
	public static event Action<string> UIOpenDialog;

	public static event Action<string> UICloseDialog;

	public static void RaiseUIOpenDialog(string dialogName)
	{
		if (UIOpenDialog != null)
		{
			UIOpenDialog(dialogName);
		}
	}

	public static void RaiseUICloseDialog(string dialogName)
	{
		if (UICloseDialog != null)
		{
			UICloseDialog(dialogName);
		}
	}

	/// <summary>Raised to play a sound of the game, once or looping.</summary>
	public static event Action<string, bool> Sound;

	public static void RaiseSound(string soundName, bool loop = false)
	{
		if (Sound != null)
		{
			Sound(soundName, loop);
		}
	}

	/// <summary>Raised when a quest starts or completes.</summary>
	public static event Action<string, SVQuestEventType> QuestEvent;

	public static void RaiseQuestEvent(string questId, SVQuestEventType eventType)
	{
		if (QuestEvent != null)
		{
			QuestEvent(questId, eventType);
		}
	}

	/// <summary>Raised when the friends' data has come in from the social network, or failed to.</summary>
	public static event Action<bool, int, string> FriendsDataUpdated;

	public static void RaiseFriendsDataUpdated(bool error, int errorCode, string errorMessage)
	{
		if (FriendsDataUpdated != null)
		{
			FriendsDataUpdated(error, errorCode, errorMessage);
		}
	}

	/// <summary>Raised when the player uses a speed spell, with the time that was left and the
	/// spells left.</summary>
	public static event Action<string, int, int> SpeedSpell;

	public static void RaiseSpeedSpell(string itemId, int timeRemainingBeforeUse, int speedSpellInventoryCount)
	{
		if (SpeedSpell != null)
		{
			SpeedSpell(itemId, timeRemainingBeforeUse, speedSpellInventoryCount);
		}
	}

	/// <summary>Raised when a quest shows in, or leaves, the player's quest list.</summary>
	public static event Action<string, bool> QuestVisible;

	public static void RaiseQuestVisible(string questId, bool visible)
	{
		if (QuestVisible != null)
		{
			QuestVisible(questId, visible);
		}
	}

	/// <summary>Raised when the player uses a boost item.</summary>
	public static event Action<string> BoostUsed;

	public static void RaiseBoostUsed(string itemId)
	{
		if (BoostUsed != null)
		{
			BoostUsed(itemId);
		}
	}

	/// <summary>Raised when a task of a quest is done.</summary>
	public static event Action<ProtoQuest, ProtoQuestTask> QuestTaskCompleteEvent;

	public static void RaiseQuestTaskComplete(ProtoQuest quest, ProtoQuestTask task)
	{
		if (QuestTaskCompleteEvent != null)
		{
			QuestTaskCompleteEvent(quest, task);
		}
	}

	/// <summary>Raised when the player lacks premium currency for something, with what it was
	/// for and where it was bought.</summary>
	public static event Action<string, string> NeedMorePremiumCurrency;

	public static void RaiseNeedMorePremiumCurrency(string itemName, string source)
	{
		if (NeedMorePremiumCurrency != null)
		{
			NeedMorePremiumCurrency(itemName, source);
		}
	}

	/// <summary>Raised when an entity of the land is sold, with the id of its record.</summary>
	public static event Action<string> EntitySell;

	public static void RaiseEntitySell(string protoInstanceName)
	{
		if (EntitySell != null)
		{
			EntitySell(protoInstanceName);
		}
	}

	/// <summary>
	/// A handler that fails is logged; the others and the rest of the load go on.
	/// </summary>
	public static void RaiseGameDidLoad()
	{
		if (GameDidLoad != null)
		{
			foreach (Action handler in GameDidLoad.GetInvocationList())
			{
				try
				{
					handler();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}
}
