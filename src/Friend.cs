using System;
using System.Collections.Generic;
using System.Linq;
using Wellezo.Zdk.ZLocalization;

/// <summary>
/// A friend of the player: on the social network (FBID), on the vendor's network (ZID, SNZID) and
/// in this game (PlayerID), with the friend's name, level, language and the other apps the friend
/// plays. isFriend is false for one who is only a member of the player's alliance.
/// </summary>
public class Friend
{
	private readonly List<string> _apps;

	public Friend(string playerId, Dictionary<string, object> data)
	{
		data = data ?? new Dictionary<string, object>();
		PlayerID = playerId;
		FBID = data.GetOrDefault<string>("id", null);
		ZID = data.GetOrDefault<string>("zid", FBID);
		SNZID = data.GetOrDefault<string>("snzid", null);
		Name = data.GetOrDefault<string>("name", null);
		Level = data.GetOrDefault("level", 1);
		LanguageLocale = data.GetOrDefault("locale", "en_US");
		isFriend = data.GetOrDefault("isFriend", true);
		_apps = data.GetList<string>("apps");
	}

	public string PlayerID { get; set; }

	public string FBID { get; set; }

	public string ZID { get; set; }

	public string SNZID { get; set; }

	public string Name { get; set; }

	public int Level { get; set; }

	public string LanguageLocale { get; set; }

	public bool isFriend { get; set; }

	/// <summary>
	/// The first of the apps that the friend plays, or Unknown.
	/// </summary>
	public SocialManager.AppCode PlaysWhichApp(SocialManager.AppCode[] apps)
	{
		return apps.FirstOrDefault(app => _apps.Contains(app.ToString()));
	}

	public int AppsPlayed()
	{
		return _apps.Count;
	}

	/// <summary>
	/// A text in the friend's language; the game's strings are in one language here.
	/// </summary>
	public string LocalizeInFriendLanguage(string file, string key, Dictionary<string, object> placeholders)
	{
		return ZLoc.T(file, key, placeholders ?? new Dictionary<string, object>());
	}
}
