using System;

/// <summary>
/// Events of the game's own rules.
/// </summary>
public static class SVGameNotifications
{
	public static event Action<CheatManager.CheatTypes> CheatDetected;

	public static event Action<string, int> FlagSet;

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
