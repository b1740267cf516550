using System;
using System.Collections.Generic;

/// <summary>
/// Events of the game's own rules.
/// </summary>
public static class SVGameNotifications
{
	public static event Action<CheatManager.CheatTypes> CheatDetected;

	public static event Action<string, int> FlagSet;

	/// <summary>Raised when the player finishes the tutorial.</summary>
	public static event Action FTUEComplete;

	public static event Action<string, IProtoMarketItem, string> MarketBuyComplete;

	public static event Action<bool> EnableGameBoard;

	/// <summary>Raised when an offer of the player's is bought at the seafarer's: its id.</summary>
	public static event Action<string> SeafarerBuy;

	/// <summary>Raised when a flag of the Hall of Heroes is set: its story, fragment and name.</summary>
	public static event Action<string, string, string> OnHallOfHeroesEvent;

	public static void RaiseOnHallOfHeroesEvent(string story, string fragment, string name)
	{
		if (OnHallOfHeroesEvent != null)
		{
			OnHallOfHeroesEvent(story, fragment, name);
		}
	}

	/// <summary>Raised when the gloom leaves pieces of land, with their ids.</summary>
	public static event Action<HashSet<string>> LandExpansionDegloom;

	public static void RaiseLandExpansionDegloom(HashSet<string> landExpansionIds)
	{
		if (LandExpansionDegloom != null)
		{
			LandExpansionDegloom(landExpansionIds);
		}
	}

	public delegate void SpinCompleteHandler(string featureName, string itemWon, int bucket);

	/// <summary>Raised when a feature's spin (a hatch) has given its item.</summary>
	public static event SpinCompleteHandler SpinComplete;

	public static void RaiseSpinComplete(string featureName, string itemWon, int bucket)
	{
		if (SpinComplete != null)
		{
			SpinComplete(featureName, itemWon, bucket);
		}
	}

	/// <summary>
	/// What a veto event is about, and whether a handler vetoed it.
	/// </summary>
	public class VetoEventArgs<T>
	{
		public T vetoData;
		public bool Vetoed;
	}

	/// <summary>Raised before a gift of the item is received; a handler may veto it.</summary>
	public static event Action<VetoEventArgs<string>> VetoReceivedGift;

	public static event Action<string> GiftReceived;

	public static event Action<string, int> FriendGiftAccepted;

	public static event Action<string> GiftingLimitReached;

	public static event Action<string> FriendSuccessfulInstall;

	public delegate void LowMemoryWarningReceivedHandler();

	/// <summary>Raised when the device runs low on memory.</summary>
	public static event LowMemoryWarningReceivedHandler LowMemoryWarningReceived;

	public static bool RaiseVetoReceivedGift(string itemId)
	{
		VetoEventArgs<string> args = new VetoEventArgs<string> { vetoData = itemId };
		if (VetoReceivedGift != null)
		{
			VetoReceivedGift(args);
		}
		return args.Vetoed;
	}

	public static void RaiseGiftReceived(string itemId)
	{
		if (GiftReceived != null)
		{
			GiftReceived(itemId);
		}
	}

	public static void RaiseFriendGiftAccepted(string itemId, int count)
	{
		if (FriendGiftAccepted != null)
		{
			FriendGiftAccepted(itemId, count);
		}
	}

	public static void RaiseGiftingLimitReached(string itemId)
	{
		if (GiftingLimitReached != null)
		{
			GiftingLimitReached(itemId);
		}
	}

	public static void RaiseFriendSuccessfulInstall(string source)
	{
		if (FriendSuccessfulInstall != null)
		{
			FriendSuccessfulInstall(source);
		}
	}

	public static void RaiseMarketBuyComplete(string itemId, IProtoMarketItem item, string category)
	{
		if (MarketBuyComplete != null)
		{
			MarketBuyComplete(itemId, item, category);
		}
	}

	public static void RaiseEnableGameBoard(bool enable)
	{
		if (EnableGameBoard != null)
		{
			EnableGameBoard(enable);
		}
	}

	public static void RaiseCheatDetected(CheatManager.CheatTypes cheatType)
	{
		if (CheatDetected != null)
		{
			CheatDetected(cheatType);
		}
	}

	public static void RaiseFlagSet(string flagName, int value)
	{
		if (FlagSet != null)
		{
			FlagSet(flagName, value);
		}
	}
}
