using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The collection events of the data (ProtoCollectionEventData), by the holiday clock: whether
/// one runs, its week, that week's recipe and bonus, and what the player has collected. What the
/// player won is kept in the inventory and its flags.
/// </summary>
public class CollectionEventManager : SVSingletonBehaviour<CollectionEventManager>
{
	public T GetData<T>(string eventName) where T : class
	{
		return SVProtoDatabase.GetDataByTypeAndId<T>(eventName);
	}

	private ProtoCollectionEventData Data(string eventName)
	{
		return GetData<ProtoCollectionEventData>(eventName);
	}

	public long GetCurrentTime()
	{
		return SVTime.OverriddenCurrentUnix();
	}

	public long GetEventStartTime(string eventName)
	{
		return Data(eventName).startTimestamp;
	}

	public long GetEventEndTime(string eventName)
	{
		ProtoCollectionEventData data = Data(eventName);
		return data.startTimestamp + (long)data.numberOfWeeks * data.weekLengthSeconds;
	}

	public long GetRemainingTimeInSeconds(string eventName)
	{
		return Math.Max(0, GetEventEndTime(eventName) - GetCurrentTime());
	}

	public bool IsActive(string eventName)
	{
		return Data(eventName) != null && GetCurrentTime() >= GetEventStartTime(eventName) && GetCurrentTime() < GetEventEndTime(eventName);
	}

	public int GetNumberOfWeeksInEvent(string eventName)
	{
		return Data(eventName).numberOfWeeks;
	}

	/// <summary>
	/// The week of the event, from 1 to its number of weeks.
	/// </summary>
	public int GetCurrentWeekForEvent(string eventName)
	{
		ProtoCollectionEventData data = Data(eventName);
		long week = (GetCurrentTime() - data.startTimestamp) / data.weekLengthSeconds + 1;
		return (int)Math.Max(1, Math.Min(data.numberOfWeeks, week));
	}

	public ProtoInventoryItem GetCurrentWeekRecipe(string eventName)
	{
		ProtoCollectionEventData data = Data(eventName);
		int week = GetCurrentWeekForEvent(eventName);
		return data.weeklyRecipes == null || data.weeklyRecipes.Length < week ? null : ItemManager.Instance.GetItem(data.weeklyRecipes[week - 1]);
	}

	public KeyValuePair<ProtoData, int> GetWeeklyBonusItem(string eventName)
	{
		ProtoCollectionEventData data = Data(eventName);
		int week = GetCurrentWeekForEvent(eventName);
		if (data.weeklyBonusItems == null || data.weeklyBonusItems.Length < week)
		{
			return new KeyValuePair<ProtoData, int>();
		}
		return new KeyValuePair<ProtoData, int>(SVProtoDatabase.GetDataByTypeAndId<ProtoData>(data.weeklyBonusItems[week - 1]), data.weeklyBonusAmount);
	}

	private string WeeklyBonusFlag(string eventName)
	{
		return eventName + "_bonus_week_" + GetCurrentWeekForEvent(eventName);
	}

	public bool HasWonCurrentWeeklyBonusItem(string eventName)
	{
		return GameInventoryManager.Instance.GetFlag(WeeklyBonusFlag(eventName)) > 0;
	}

	/// <summary>
	/// Gives the week's bonus, once a week.
	/// </summary>
	public void AwardWeeklyBonus(string eventName)
	{
		KeyValuePair<ProtoData, int> bonus = GetWeeklyBonusItem(eventName);
		if (bonus.Key != null && !HasWonCurrentWeeklyBonusItem(eventName))
		{
			GameInventoryManager.Instance.SetFlag(WeeklyBonusFlag(eventName), 1);
			GameInventoryManager.Instance.Add(GameInventoryManager.Currency, bonus.Key.id, bonus.Value, "collection_event/" + eventName + "/bonus");
		}
	}

	/// <summary>
	/// The items of the collection, in the data's order.
	/// </summary>
	public List<IProtoItem> GetCollectedItems(string eventName)
	{
		return (Data(eventName).collectionItems ?? new string[0]).Select(item => SVProtoDatabase.GetDataByTypeAndId<IProtoItem>(item)).Where(item => item != null).ToList();
	}

	private bool HasCollected(string item)
	{
		return GameInventoryManager.Instance.GetCount(GameInventoryManager.Currency, item) > 0;
	}

	/// <summary>
	/// The items of the collection the player holds.
	/// </summary>
	public List<string> GetCollectedItemNames(string eventName)
	{
		return (Data(eventName).collectionItems ?? new string[0]).Where(HasCollected).ToList();
	}

	public string GetRewardName(string eventName)
	{
		return Data(eventName).rewardName;
	}

	/// <summary>
	/// With the whole collection, the player may have the event's reward, until it is had.
	/// </summary>
	public bool CanCollectRewardHero(string eventName)
	{
		ProtoCollectionEventData data = Data(eventName);
		return data.collectionItems != null && data.collectionItems.All(HasCollected) && !HasCollected(data.rewardName);
	}

	private static string FirstHatchFlag(string eventName)
	{
		return eventName + "_first_hatch_ingredients";
	}

	public bool HasReceivedFirstHatchIngredients(string eventName)
	{
		return GameInventoryManager.Instance.GetFlag(FirstHatchFlag(eventName)) > 0;
	}

	/// <summary>
	/// Gives the ingredients of the week's recipe, for the player's first hatch.
	/// </summary>
	public void AwardFirstHatchIngredients(string eventName)
	{
		GameInventoryManager.Instance.SetFlag(FirstHatchFlag(eventName), 1);
		ProtoInventoryItem recipe = GetCurrentWeekRecipe(eventName);
		if (recipe != null)
		{
			foreach (KeyValuePair<string, int> ingredient in recipe.purchaseCosts)
			{
				GameInventoryManager.Instance.Add(GameInventoryManager.Currency, ingredient.Key, ingredient.Value, "collection_event/" + eventName + "/first_hatch");
			}
		}
		SVGameManager.SaveGameProgress();
	}
}
