using System.Collections;
using UnityEngine;
using Wellezo.Zdk;

/// <summary>
/// Signs the player in at the start, so that the steps after it know who is playing, here and on
/// the social network where the player is connected there.
/// </summary>
public class SVWellezoAuthInitializer : SVSingletonBehaviour<SVWellezoAuthInitializer>
{
	public IEnumerator StartupInitializer()
	{
		WellezoUsersession session = WellezoAuth.SignIn();
		SVGameManager.PlayerID = session.PlayerId;
		Debug.Log("Signed in as player " + session.PlayerId);
		DapiSession social = DapiClientV2.Singleton.CurrentSessionObject;
		SVGameManager.FacebookID = social == null ? null : social.UserId;
		SVEngineNotifications.RaiseAuthenticate(session, !session.IsNew);
		yield break;
	}
}
