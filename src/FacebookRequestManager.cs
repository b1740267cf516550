/*
 * Polls the player's pending Facebook app requests, hands them to registered handlers and then
 * deletes them, and also sends new requests. After the game loads, a coroutine checks every 15
 * seconds and, while the player is Facebook-authenticated, fetches requests for the current
 * session user; the response's data list goes to ParseAppRequests. Every OnRequestReceived
 * subscriber sees each request; claimed requests trigger a save and are deleted, and unclaimed
 * ones are deleted as well when the runtime flag allows it.
 */
using System.Collections;
using System.Collections.Generic;

using Wellezo;
using Wellezo.Zdk.ZLocalization;
using Wellezo.Zdk;

using UnityEngine;

public class FacebookRequestManager : SVSingletonBehaviour<FacebookRequestManager>
{
	/// <summary>
	/// Returning true claims the request, which marks it for deletion on the server.
	/// </summary>
	public delegate bool RequestReceivedHandler(FacebookRequestObject fro);
	public static RequestReceivedHandler OnRequestReceived;

	/// <summary>
	/// Start replaces this with the runtime value "DeleteOrphanRequests", falling back to true.
	/// </summary>
	private bool deleteOrphanRequests = true;
	void Start()
	{
		SVEngineNotifications.GameDidLoad += OnGameDidLoad;
		deleteOrphanRequests = WellezoUtil.GetOrDefault(SVZRuntime.Values, "DeleteOrphanRequests", true);
	}
	
	void OnDestroy()
	{
		SVEngineNotifications.GameDidLoad -= OnGameDidLoad;
	}
	
	private void OnGameDidLoad()
	{
		// Unsubscribing first means only one watcher coroutine is started, even if GameDidLoad
		// fires again.
		SVEngineNotifications.GameDidLoad -= OnGameDidLoad;
		StartCoroutine(ConnectionWatcher());
	}
	
	//----------------------------------------------------------------
	
	public void SendGift(List<string> fbids, System.Action<bool> callback)
	{
		string title = ZLoc.T2("Dialogs", "FriendsGifting_FB_Title");
		string message = ZLoc.T2("Dialogs", "FriendsGifting_FB_Message");
		
		// The callback receives true when the request went out without an error.
		SendRequest(fbids, title, message, null, (data, errorMessage) =>
			{
				if (callback != null)
				{
					callback(string.IsNullOrEmpty(errorMessage));
				}
			});
	}
	
	//----------------------------------------------------------------
	private IEnumerator ConnectionWatcher()
	{
		while(true)
		{
			if (SocialManager.IsFacebookAuthenticated)
			{
				GetAppRequests();
			}
			
			// The wait follows the check, so the first poll runs as soon as the game has loaded.
			yield return new WaitForSeconds(15f);
		}
	}
	
	private void GetAppRequests()
	{
		Debug.Log(this.GetType() + ": starting - GetAppRequests");
		
		if (!SocialManager.FastConnectivityCheck())
		{
			return;
		}
		
		var session = DapiClientV2.Singleton.CurrentSessionObject;
		
		if ((session == null) || (session.SnId != ZDKSNID.FB))
		{
			return;
		}
		
		var url = "https://graph.facebook.com/v2.1/" + session.UserId + "/apprequests";
		url += "?access_token=" + session.SessionToken;
		
		// Each call gets its own component, and the callback destroys it once a response arrives.
		WellezoHttpCall httpCall = gameObject.AddComponent<WellezoHttpCall>();
		httpCall.ZGCallExternalEncodedPayload(url, string.Empty, "GET", (HTTP.Request r) =>
			{
				// Any status below 400 counts as success; failures are dropped and retried on the
				// next poll.
				bool success = (r.response != null && r.response.status < 400);
				
				if (success)
				{
					IDictionary respDict = Wellezo.Zdk.ZMiniJSON.Json.Deserialize(r.response.Text) as IDictionary;
					
					if ((respDict != null) && (respDict["data"] != null))
					{
						List<object> respData = respDict["data"] as List<object>;
						ParseAppRequests(respData);
					}
				}
				
				Destroy(httpCall);
			});
	}
	
	private void ParseAppRequests(List<object> appRequests)
	{
		if (appRequests.Count <= 0)
		{
			return;
		}
		
		var session = DapiClientV2.Singleton.CurrentSessionObject;
		
		List<string> requestsToDelete = new List<string>();
		List<string> requestsWithoutHandler = new List<string>();
		Debug.Log(this.GetType() + ": ParseAppRequests, requests found: " + appRequests.Count);
		
		foreach (var r in appRequests)
		{
			Dictionary<string, object> request = r as Dictionary<string,object>;
			FacebookRequestObject fro = new FacebookRequestObject(request);
			Debug.Log(this.GetType() + ": ParseAppRequests, found request for: " + fro.fromId);
			// Requests without an id are skipped: no handler sees them and they are never deleted.
			if (fro.id != null)
			{
				bool requestHasHandler = false;
				
				if (OnRequestReceived != null)
				{
					RequestReceivedHandler ord = OnRequestReceived;
					
					// Handlers are called one by one because invoking a multicast delegate returns
					// only the last result; here a true from any handler claims the request.
					foreach (var receiver in ord.GetInvocationList())
					{
						RequestReceivedHandler rrh = (RequestReceivedHandler)receiver;
						
						if (rrh(fro))
						{
							requestHasHandler = true;
							// The Contains check adds each id only once, so two handlers that both
							// claim a request still produce a single delete.
							if (!requestsToDelete.Contains(fro.id))
								requestsToDelete.Add(fro.id);
						}
					}
					
				}
				
				Debug.Log(this.GetType() + ": request had handler: " + requestHasHandler);
				
				if (!requestHasHandler)
				{
					requestsWithoutHandler.Add(fro.id);
				}
			}
		}
		
		// save the profile progress immediately after handling app requests
		// so that the player does not lose resources in the case of an app crash
		if (requestsToDelete.Count > 0)
		{
			// The save is requested before any delete call goes out.
			SVGameManager.SaveGameProgress();
		}

		if (deleteOrphanRequests && requestsWithoutHandler.Count > 0)
		{
			requestsToDelete.AddRange(requestsWithoutHandler);
		}
		
		// Delete calls are fire-and-forget; their results are not checked.
		foreach (string reqId in requestsToDelete)
		{
			string url = "https://graph.facebook.com/v2.1/" + reqId + "?access_token=" + session.SessionToken;
			WellezoHttpCall httpCall2 = gameObject.AddComponent<WellezoHttpCall>();
			httpCall2.ZGCallExternalEncodedPayload(url, string.Empty, "DELETE", (HTTP.Request r2) =>
				{
					Destroy(httpCall2);
				});
		}
	}
	
	//----------------------------------------------------------------

	public void SendRequest(List<string> fbids, string title = null, string message = null, Dictionary<string, string> args = null, BFCallback callback = null)
	{
		// fbids must not be null, because ToArray is called on it.
		FacebookAuth.SendRequestToFacebookFriends(fbids.ToArray(), title, message, args, callback);
	}

	public static Friend GetFriendByFBID(string fbid)
	{
		// Friends of app users are searched before other friends, and friends with empty or blank
		// names are skipped. Returns null when there is no SocialManager or no match.
		SocialManager socialManager = SVSingletonBehaviour<SocialManager>.Instance;
		if(socialManager != null)
		{
			foreach(Friend friend in socialManager.AppUserFriends.Values)
			{
				if (friend.Name == null || friend.Name.Trim() == string.Empty)
					continue;
				
				if (friend.FBID == fbid)
				{
					return friend;
				}
			}
			foreach(Friend friend in socialManager.NonAppUserFriends.Values)
			{
				if (friend.Name == null || friend.Name.Trim() == string.Empty)
					continue;
				
				if (friend.FBID == fbid)
				{
					return friend;
				}
			}
		}
		return null;
	}
}
