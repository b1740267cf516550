using System.Collections;
using UnityEngine;
using Wellezo.Zdk;

/// <summary>
/// Signs the player in at the start, so that the steps after it know who is playing.
/// </summary>
public class SVWellezoAuthInitializer : SVSingletonBehaviour<SVWellezoAuthInitializer>
{
	public IEnumerator StartupInitializer()
	{
		WellezoUsersession session = WellezoAuth.SignIn();
		SVGameManager.PlayerID = session.PlayerId;
		Debug.Log("Signed in as player " + session.PlayerId);
		SVEngineNotifications.RaiseAuthenticate(session, !session.IsNew);
		yield break;
	}
}
