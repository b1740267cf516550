using System;

/// <summary>
/// Events of the engine's side of the game.
/// </summary>
public static class SVEngineNotifications
{
	/// <summary>Raised once the player's saved progress has been restored.</summary>
	public static event Action GameDidLoad;

	public static void RaiseGameDidLoad()
	{
		if (GameDidLoad != null)
		{
			GameDidLoad();
		}
	}
}
