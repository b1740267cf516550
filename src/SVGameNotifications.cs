using System;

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
