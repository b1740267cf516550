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

	public static void RaiseGameDidLoad()
	{
		if (GameDidLoad != null)
		{
			GameDidLoad();
		}
	}
}
