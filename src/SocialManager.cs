using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wellezo.Zdk;

/// <summary>
/// The player's friends on the social network, once the player is connected there: those who
/// play this game (AppUserFriends) and those who do not (NonAppUserFriends), by their social
/// network id, with the other apps they play. Friends are fetched once the game has loaded, and
/// again on GetFBFriends; OnFacebookFriendsReady and FriendsDataUpdated are raised each time they
/// are in. The times the player last invited each friend are kept in the save.
/// </summary>
public class SocialManager : SVSingletonBehaviour<SocialManager>, IUserBlobCallbacks2
{
	/// <summary>
	/// The other apps a friend may play.
	/// </summary>
	public enum AppCode
	{
		Unknown,
		Farmville,
		FrontierVille,
		CityVille,
		FarmVille_2,
		farmville_two,
		Castleville,
		ChefVille,
		CoasterVille,
		Poker,
		Scramble,
		Mafia_Wars,
		Coaster,
		Words_with_Friends,
		Chess_with_Friends,
		Hanging_with_Friends,
		Words_with_Friends_Paid,
		Chess_with_Friends_Paid,
		Hanging_with_Friends_Paid,
		Words_With_Friends_HD,
		Words_With_Friends_HD_Paid,
		Scramble_With_Friends,
		Scramble_With_Friends_Paid,
		Hidden_Chronicles,
		Bubble_Safari,
		Hanging_with_Friends_HD_Free,
		Hanging_with_Friends_HD_Paid,
		Ruby_Blast,
		Draw_Something_Paid,
		Draw_Something,
		Matching_With_Friends,
		Matching_With_Friends_Paid,
		Gems_with_Friends,
		Gems_with_Friends_Paid,
		Running_With_Friends,
		Running_With_Friends_Paid,
		Hidden_Shadows,
		Ninja_Kingdom,
		Whats_the_Phrase,
		Whats_the_Phrase_Paid,
		drawsomethingtwo,
		New_Scramble_With_Friends_Free,
		New_Scramble_With_Friends_Paid,
		The_New_Scramble_HD,
		draw_something_two,
		Puzzle_Charms,
		Words_with_Friends_Localized_Free,
		Words_with_Friends_Localized_Paid,
		Words_with_Friends_Localized_HD_Free,
		Words_with_Friends_Localized_HD_Paid,
		Words_with_Friends_Localized_Android,
		slots,
		Hit_It_Rich
	}

	public static event Action OnFacebookFriendsReady;

	/// <summary>Raised when friends the player invited have come to play the game.</summary>
	public static event Action OnFacebookSuccessfulInvite;

	private readonly SODictionary<Friend> _appUserFriends = new SODictionary<Friend>();
	private readonly SODictionary<Friend> _nonAppUserFriends = new SODictionary<Friend>();
	// When the player last invited each friend, by the friend's id, per kind of invite.
	private readonly SODictionary<SODictionary<long>> _inviteTimes = new SODictionary<SODictionary<long>>();

	/// <summary>
	/// Whether the player is connected to the social network.
	/// </summary>
	public static bool IsFacebookAuthenticated
	{
		get { return DapiClientV2.Singleton.CurrentSessionObject != null; }
	}

	public static bool FastConnectivityCheck()
	{
		return SVNetStatus.IsOnline();
	}

	public SODictionary<Friend> AppUserFriends
	{
		get { return _appUserFriends; }
	}

	public SODictionary<Friend> NonAppUserFriends
	{
		get { return _nonAppUserFriends; }
	}

	/// <summary>
	/// Friends counted as players of this game whatever the social network says; none here.
	/// </summary>
	public SODictionary<Friend> ForcedAppUserFriends
	{
		get { return new SODictionary<Friend>(); }
	}

	public string PlayerName
	{
		get
		{
			Dictionary<string, object> me = SocialNetwork.Me;
			return me == null ? null : me.GetOrDefault<string>("name", null);
		}
	}

	/// <summary>
	/// The name the player shows to players who are not friends: the first name alone.
	/// </summary>
	public string AnonymousPlayerName
	{
		get { return PlayerName == null ? null : PlayerName.Split(' ')[0]; }
	}

	private void Awake()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
		SVEngineNotifications.GameDidLoad += OnGameDidLoad;
	}

	private void OnDestroy()
	{
		SVEngineNotifications.GameDidLoad -= OnGameDidLoad;
	}

	private void OnGameDidLoad()
	{
		GetFBFriends();
	}

	/// <summary>
	/// Fetches the player's friends from the social network.
	/// </summary>
	public void GetFBFriends()
	{
		if (!IsFacebookAuthenticated)
		{
			return;
		}
		_appUserFriends.Clear();
		_nonAppUserFriends.Clear();
		foreach (Dictionary<string, object> data in SocialNetwork.Friends)
		{
			Friend friend = new Friend(data.GetOrDefault<string>("playerId", null), data);
			(data.GetOrDefault("appUser", false) ? _appUserFriends : _nonAppUserFriends)[friend.FBID] = friend;
		}
		SVEngineNotifications.RaiseFriendsDataUpdated(false, 0, null);
		if (OnFacebookFriendsReady != null)
		{
			OnFacebookFriendsReady();
		}
		if (OnFacebookSuccessfulInvite != null && _inviteTimes.Keys.Any(kind => GetSuccessfulInvites(kind).Count > 0))
		{
			OnFacebookSuccessfulInvite();
		}
	}

	public Friend GetFriendByZID(string zid)
	{
		return _appUserFriends.Values.Concat(_nonAppUserFriends.Values).FirstOrDefault(friend => friend.ZID == zid);
	}

	/// <summary>
	/// The friends the player invited (the kind of invite) who now play this game, by ZID.
	/// </summary>
	public List<string> GetSuccessfulInvites(string kind)
	{
		SODictionary<long> times;
		if (!_inviteTimes.TryGetValue(kind, out times))
		{
			return new List<string>();
		}
		return times.Keys.Where(zid => _appUserFriends.Values.Any(friend => friend.ZID == zid)).ToList();
	}

	public void RemoveFriendTimeStamp(string zid, string kind)
	{
		SODictionary<long> times;
		if (_inviteTimes.TryGetValue(kind, out times) && times.Remove(zid))
		{
			SVGameManager.SaveGameProgress();
		}
	}

	public bool HasAnyFriends()
	{
		return _appUserFriends.Count + _nonAppUserFriends.Count > 0;
	}

	public string GetAppId(AppCode app)
	{
		return app.ToString();
	}

	/// <summary>
	/// The friends who play any of the apps.
	/// </summary>
	public List<Friend> GetFriendsThatPlay(AppCode[] apps, IEnumerable<Friend> friends)
	{
		return friends.Where(friend => friend.PlaysWhichApp(apps) != AppCode.Unknown).ToList();
	}

	/// <summary>
	/// The friends who play any other app.
	/// </summary>
	public List<Friend> GetFriendsThatPlay(IEnumerable<Friend> friends)
	{
		return friends.Where(friend => friend.AppsPlayed() > 0).ToList();
	}

	/// <summary>
	/// Whether at least seconds have passed since the player last invited the friend.
	/// </summary>
	public bool IsFriendOutdated(string zid, long seconds)
	{
		long now = SVTime.CurrentUnix();
		return _inviteTimes.Values.All(times => !times.ContainsKey(zid) || now - times[zid] >= seconds);
	}

	public void SetFriendInviteTime(List<string> ids, string kind, string source)
	{
		SODictionary<long> times;
		if (!_inviteTimes.TryGetValue(kind, out times))
		{
			times = _inviteTimes[kind] = new SODictionary<long>();
		}
		foreach (string id in ids)
		{
			times[id] = SVTime.CurrentUnix();
		}
		SVGameManager.SaveGameProgress();
	}

	public Dictionary<string, object> GetBlobDataToSave()
	{
		return _inviteTimes.ToDictionary(kind => kind.Key, kind => (object)kind.Value.ToDictionary(time => time.Key, time => (object)time.Value));
	}

	public void RestoreFromBlobData(Dictionary<string, object> data)
	{
		_inviteTimes.Clear();
		foreach (KeyValuePair<string, object> kind in data)
		{
			SODictionary<long> times = _inviteTimes[kind.Key] = new SODictionary<long>();
			foreach (KeyValuePair<string, object> time in (kind.Value as Dictionary<string, object>) ?? new Dictionary<string, object>())
			{
				times[time.Key] = Convert.ToInt64(time.Value);
			}
		}
	}
}
