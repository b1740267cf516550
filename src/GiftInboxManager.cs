/*
 * Keeps the player's gift inbox: received gifts grouped by sender, a per-recipient record of gifts
 * already sent, lifetime receive totals per item, and the senders who gave recently. Gifts come in
 * two ways. A coroutine polls a shared append blob and parses '&'-separated JSON entries into
 * AddGift, and incoming Facebook requests also reach AddGift. Sending writes the same kind of JSON
 * into each recipient's blob and then records the sent gifts so item cooldowns apply. All of this
 * state is saved to and restored from the user blob, and most changes call
 * SVGameManager.SaveGameProgress straight away. Friend lookup and gift acceptance wait for the
 * Facebook friend list, since a gift is only shown once its sender resolves to a named Friend.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using UnityEngine;
using Wellezo.Zdk;
using Wellezo.Zdk.ZLocalization;

/// <summary>
/// Singleton component that registers itself as a user-blob participant in Awake, so the save
/// system calls GetBlobDataToSave and RestoreFromBlobData on it.
/// </summary>
public class GiftInboxManager : SVSingletonBehaviour<GiftInboxManager>, IUserBlobCallbacks2
{
	public SODictionary<GiftSender> GiftSenders
	{
		get
		{
			return this._senders;
		}
	}

	public int NewGiftsCount
	{
		get
		{
			return this._newGiftsCount;
		}
		set
		{
			this._newGiftsCount = value;
		}
	}

	public string BlobName
	{
		get
		{
			// This one name serves both as the remote append-blob name and as the key read back
			// out of the download response.
			return "gift_inbox";
		}
	}

	public string PlayerID
	{
		get
		{
			return SVGameManager.PlayerID.ToString();
		}
	}

	public bool FacebookFriendsReady
	{
		get
		{
			return this._facebookFriendsReady;
		}
	}

	public static int LevelGate
	{
		get
		{
			return (int)SVProtoDatabase.GetSetting("GiftingLevelGate");
		}
	}

	public static bool IsUnlocked
	{
		// Both runtime flags default to true when they are absent, so only an explicit false
		// closes gifting. Otherwise the player's level must reach the GiftingLevelGate setting.
		get
		{
			bool giftingEnabled = SVZRuntime.Values.GetOrDefault("GiftingEnabled", true);
			if (giftingEnabled)
			{
				bool giftingEnabledAndroid = SVZRuntime.Values.GetOrDefault("GiftingEnabledAndroid", true);
				if (giftingEnabledAndroid)
				{
					return SVSingletonBehaviour<SVLevelManager>.Instance.Level >= GiftInboxManager.LevelGate;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Expression-language function with no arguments. It returns false when no manager instance
	/// exists, instead of failing.
	/// </summary>
	public static object hasReceivedAnyGifts(object[] args)
	{
		ProtoExpression.CheckArgCount("hasReceivedAnyGifts", args, new string[0]);
		GiftInboxManager giftInboxManager = SVSingletonBehaviour<GiftInboxManager>.Instance;
		return giftInboxManager != null && giftInboxManager.HasReceivedAnyGifts();
	}

	[ProtoExpressionMethodTableSetup]
	private static void ProtoExpressionInit()
	{
		ProtoExpression.RegisterFunction("hasReceivedAnyGifts", null, GiftInboxManager.hasReceivedAnyGifts);
	}

	public long LastAcceptedTimestamp
	{
		get
		{
			return this._lastAcceptedTimestamp;
		}
		private set
		{
			this._lastAcceptedTimestamp = value;
		}
	}

	/// <summary>
	/// The flag is sticky. Once it is true, only OnFacebookFriendsReady clears it, and that handler
	/// calls back in here, so the flag goes straight back to true if the social manager is missing
	/// or Facebook is not authenticated.
	/// </summary>
	public bool WaitingForFriends()
	{
		if (this._waitingForFriends || SVSingletonBehaviour<SocialManager>.Instance == null || !SocialManager.IsFacebookAuthenticated)
		{
			this._waitingForFriends = true;
		}
		return this._waitingForFriends;
	}

	/// <summary>
	/// Registering here, before Start, lets a blob restore fill the dictionaries before Start
	/// subscribes to any events.
	/// </summary>
	public void Awake()
	{
		GiftInboxManager.ProtoExpressionInit();
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
	}

	private void Start()
	{
		// The expiry age is read in days and turned into seconds. For example, 21 days × 24 × 60 ×
		// 60 = 1814400 seconds, the same as the field's default.
		this._allGiftsExpirationDays = SVZRuntime.Values.GetOrDefault("AllGiftsExpirationDays", this._allGiftsExpirationDays);
		this._allGiftsExpirationSeconds = this._allGiftsExpirationDays * 24L * 60L * 60L;
		SVEngineNotifications.GameDidLoad += new Action(this.OnGameDidLoad);
		SocialManager.OnFacebookFriendsReady += new Action(this.OnFacebookFriendsReady);
		FacebookRequestManager.OnRequestReceived += new FacebookRequestManager.RequestReceivedHandler(this.OnRequestReceived);
		SVGameNotifications.LowMemoryWarningReceived += new SVGameNotifications.LowMemoryWarningReceivedHandler(this.OnLowMemoryWarningReceived);
	}

	private void OnDestroy()
	{
		// Removing handlers with new delegate instances works because delegates compare equal when
		// they share target and method.
		SocialManager.OnFacebookFriendsReady -= new Action(this.OnFacebookFriendsReady);
		FacebookRequestManager.OnRequestReceived -= new FacebookRequestManager.RequestReceivedHandler(this.OnRequestReceived);
		SVGameNotifications.LowMemoryWarningReceived -= new SVGameNotifications.LowMemoryWarningReceivedHandler(this.OnLowMemoryWarningReceived);
		SVEngineNotifications.GameDidLoad -= new Action(this.OnGameDidLoad);
	}

	private void OnGameDidLoad()
	{
		// Unsubscribes itself first, so the recent-gifter cleanup runs once per component
		// lifetime.
		SVEngineNotifications.GameDidLoad -= new Action(this.OnGameDidLoad);
		this.ExpireRecentGifters();
	}

	private void OnFacebookFriendsReady()
	{
		// Clears the flag, then re-evaluates it, so a missing social manager or authentication
		// state can still block acceptance.
		this._waitingForFriends = false;
		this.WaitingForFriends();
		// Gives every sender that arrived before the friend list (for example, restored from the
		// blob) a Friend now.
		foreach (GiftSender sender in this._senders.Values)
		{
			if (sender != null && sender.friend == null)
			{
				sender.friend = this.GetFriend(sender);
			}
		}
		// The flag makes sure only one polling coroutine is started, even if the friends-ready
		// event fires more than once.
		if (!this._downloadingGiftInboxBlob)
		{
			this._downloadingGiftInboxBlob = true;
			base.StartCoroutine(this.DownloadGiftInboxBlobRegularly());
		}
		TreasureChest_River.Spawn();
		this._facebookFriendsReady = true;
	}

	private void OnLowMemoryWarningReceived()
	{
		// Sets the start of a window in which SendFacebookNotification sends nothing. The window
		// length is re-read from runtime values on every warning.
		this._lastLowMemoryWarningTime = SVTime.CurrentUnix();
		this._lowMemoryCheckDuration = SVZRuntime.Values.GetOrDefault("GiftInboxLowMemoryCheckDuration", this._lowMemoryCheckDuration);
	}

	/// <summary>
	/// Searches app friends first, then non-app friends, then members of the current alliance. It
	/// returns the first entry whose PlayerID, ZID or FBID equals the sender's ID and whose name is
	/// not blank. An entry that matches but has a blank name is skipped, so a later list can still
	/// supply a named match. It returns null when nothing matches.
	/// </summary>
	public Friend GetFriend(GiftSender giftSender)
	{
		SocialManager socialManager = SVSingletonBehaviour<SocialManager>.Instance;
		if (giftSender == null || giftSender.playerID == null)
		{
			return null;
		}
		string pid = giftSender.playerID;
		if (socialManager != null)
		{
			foreach (Friend appFriend in socialManager.AppUserFriends.Values)
			{
				if ((appFriend.PlayerID != null && appFriend.PlayerID == pid) || (appFriend.ZID != null && appFriend.ZID == pid) || (appFriend.FBID != null && appFriend.FBID == pid))
				{
					if (appFriend.Name != null && appFriend.Name.Trim() != string.Empty)
					{
						return appFriend;
					}
				}
			}
			foreach (Friend nonAppFriend in socialManager.NonAppUserFriends.Values)
			{
				if ((nonAppFriend.PlayerID != null && nonAppFriend.PlayerID == pid) || (nonAppFriend.ZID != null && nonAppFriend.ZID == pid) || (nonAppFriend.FBID != null && nonAppFriend.FBID == pid))
				{
					if (nonAppFriend.Name != null && nonAppFriend.Name.Trim() != string.Empty)
					{
						return nonAppFriend;
					}
				}
			}
		}
		
		// The alliance is searched even when the social manager is missing, so alliance members
		// can still resolve.
		if (AllianceManager.CurrentAlliance != null && AllianceManager.CurrentAlliance.Members != null)
		{
			List<AllianceMemberInfo> members = AllianceManager.CurrentAlliance.Members;
			foreach (AllianceMemberInfo member in members)
			{
				Friend friendInfo = member.FriendInfo;
				if (friendInfo == null)
				{
					continue;
				}
				else if ((friendInfo.PlayerID != null && friendInfo.PlayerID == pid) || (friendInfo.ZID != null && friendInfo.ZID == pid) || (friendInfo.FBID != null && friendInfo.FBID == pid))
				{
					if (friendInfo.Name != null && friendInfo.Name.Trim() != string.Empty)
					{
						return friendInfo;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// These keys must match the ones read in RestoreFromBlobData. Sender Friend objects are not
	/// saved; they are looked up again after loading.
	/// </summary>
	public Dictionary<string, object> GetBlobDataToSave()
	{
		Dictionary<string, object> blobData = new Dictionary<string, object>();
		blobData["gift_senders"] = this.SaveSenders();
		blobData["sent_gifts"] = this.SaveSentGifts();
		blobData["life"] = this.SaveLifetimeTable();
		blobData["recent_gifters"] = this.SaveRecentGifters();
		blobData["new_gifts_count"] = this._newGiftsCount;
		blobData["lastAcceptedTimestamp"] = this.LastAcceptedTimestamp;
		return blobData;
	}

	/// <summary>
	/// Each section is optional. Any exception from a loader is swallowed, so sections loaded
	/// before it stay loaded and the rest, including the two counters, are skipped.
	/// </summary>
	public void RestoreFromBlobData(Dictionary<string, object> dict)
	{
		try
		{
			object sendersObj;
			if (dict.TryGetValue("gift_senders", out sendersObj))
			{
				this.LoadSenders(sendersObj);
			}
			object sentGiftsObj;
			if (dict.TryGetValue("sent_gifts", out sentGiftsObj))
			{
				this.LoadSentGifts(sentGiftsObj);
			}
			object lifetimeObj;
			if (dict.TryGetValue("life", out lifetimeObj))
			{
				this.LoadLifetimeTable(lifetimeObj);
			}
			object recentGiftersObj;
			if (dict.TryGetValue("recent_gifters", out recentGiftersObj))
			{
				this.LoadRecentGifters(recentGiftersObj);
			}
			this._newGiftsCount = dict.GetOrDefault("new_gifts_count", 0);
			this._lastAcceptedTimestamp = dict.GetOrDefault("lastAcceptedTimestamp", 0);
		}
		catch
		{
		}
	}

	/// <summary>
	/// Flattens all senders' gifts into one dictionary keyed by running position: "0", "1" and so
	/// on. Grouping by sender is rebuilt on load from each gift's fromId.
	/// </summary>
	private SODictionary<object> SaveSenders()
	{
		SODictionary<object> savedGifts = new SODictionary<object>();
		foreach (GiftSender sender in this._senders.Values)
		{
			foreach (Gift gift in sender.gifts)
			{
				savedGifts[savedGifts.Count.ToString()] = gift.Save();
			}
		}
		return savedGifts;
	}

	/// <summary>
	/// Accepts either a keyed dictionary or a list, because both shapes hold the same gift
	/// dictionaries. After loading it drops expired gifts, which also triggers a save.
	/// </summary>
	private void LoadSenders(object sendersObj)
	{
		Dictionary<string, object> sendersDict = sendersObj as Dictionary<string, object>;
		if (sendersDict != null)
		{
			foreach (object value in sendersDict.Values)
			{
				Dictionary<string, object> giftDict = value as Dictionary<string, object>;
				this.LoadSendersGift(giftDict);
			}
		}
		else
		{
			List<object> sendersList = sendersObj as List<object>;
			if (sendersList != null)
			{
				for (int i = 0; i < sendersList.Count; i++)
				{
					Dictionary<string, object> giftDict = sendersList[i] as Dictionary<string, object>;
					this.LoadSendersGift(giftDict);
				}
			}
		}
		this.RemoveExpiredReceivedGifts();
	}

	/// <summary>
	/// Entries that are not dictionaries arrive as null and are ignored. Gifts from the same fromId
	/// are added to one GiftSender.
	/// </summary>
	private void LoadSendersGift(Dictionary<string, object> giftDict)
	{
		if (giftDict != null)
		{
			Gift gift = Gift.Load(giftDict);
			GiftSender giftSender;
			if (this._senders.TryGetValue(gift.fromId, out giftSender))
			{
				giftSender.gifts.Add(gift);
			}
			else
			{
				giftSender = new GiftSender();
				giftSender.playerID = gift.fromId;
				giftSender.gifts.Add(gift);
				this._senders.Add(gift.fromId, giftSender);
			}
		}
	}

	/// <summary>
	/// Writes one flat record per recipient and item, so LoadSentTableEntry can rebuild the nested
	/// recipient-to-item table.
	/// </summary>
	private SODictionary<object> SaveSentGifts()
	{
		SODictionary<object> savedGifts = new SODictionary<object>();
		int index = 0;
		foreach (KeyValuePair<string, SODictionary<SentGift>> entry in this._sentGifts)
		{
			SODictionary<SentGift> sentToPlayer = entry.Value;
			foreach (SentGift sentGift in sentToPlayer.Values)
			{
				Dictionary<string, object> sentGiftDict = new Dictionary<string, object>();
				sentGiftDict["to"] = entry.Key;
				sentGiftDict["ts"] = sentGift.timestamp;
				sentGiftDict["item"] = sentGift.item;
				sentGiftDict["count"] = sentGift.count;
				savedGifts.Add(index.ToString(), sentGiftDict);
				index++;
			}
		}
		return savedGifts;
	}

	private void LoadSentGifts(object sentGiftsObj)
	{
		Dictionary<string, object> sentGiftsDict = sentGiftsObj as Dictionary<string, object>;
		if (sentGiftsDict != null)
		{
			foreach (KeyValuePair<string, object> entry in sentGiftsDict)
			{
				Dictionary<string, object> entryDict = entry.Value as Dictionary<string, object>;
				this.LoadSentTableEntry(entryDict);
			}
		}
		else
		{
			List<object> sentGiftsList = sentGiftsObj as List<object>;
			if (sentGiftsList != null)
			{
				for (int i = 0; i < sentGiftsList.Count; i++)
				{
					Dictionary<string, object> entryDict = sentGiftsList[i] as Dictionary<string, object>;
					this.LoadSentTableEntry(entryDict);
				}
			}
		}
	}

	/// <summary>
	/// Records with no recipient are dropped. A later record for the same recipient and item
	/// overwrites an earlier one, so each pair keeps only one SentGift.
	/// </summary>
	private void LoadSentTableEntry(Dictionary<string, object> entry)
	{
		if (entry != null)
		{
			string toId = entry.GetOrDefault<string>("to", null);
			if (!string.IsNullOrEmpty(toId))
			{
				SentGift sentGift = new SentGift();
				sentGift.timestamp = entry.GetOrDefault("ts", 0L);
				sentGift.item = entry.GetOrDefault<string>("item", null);
				sentGift.count = entry.GetOrDefault("count", 0);
				SODictionary<SentGift> sentToPlayer;
				if (!this._sentGifts.TryGetValue(toId, out sentToPlayer))
				{
					sentToPlayer = new SODictionary<SentGift>();
					this._sentGifts[toId] = sentToPlayer;
				}
				// Keyed by item, which is what CanSendGift checks for the per-item cooldown.
				sentToPlayer[sentGift.item] = sentGift;
			}
		}
	}

	private SODictionary<object> SaveLifetimeTable()
	{
		SODictionary<object> savedLifetime = new SODictionary<object>();
		foreach (KeyValuePair<string, int> entry in this._giftLifetime)
		{
			savedLifetime.Add(entry.Key, entry.Value);
		}
		return savedLifetime;
	}

	private void LoadLifetimeTable(object lifetimeObj)
	{
		Dictionary<string, object> lifetimeDict = lifetimeObj as Dictionary<string, object>;
		if (lifetimeDict != null)
		{
			foreach (KeyValuePair<string, object> entry in lifetimeDict)
			{
				// Convert.ToInt32 accepts whatever numeric type the deserializer produced for the
				// stored count.
				this._giftLifetime[entry.Key] = Convert.ToInt32(entry.Value);
			}
		}
	}

	private SODictionary<object> SaveRecentGifters()
	{
		SODictionary<object> savedGifters = new SODictionary<object>();
		foreach (KeyValuePair<string, long> entry in this._recentGifters)
		{
			savedGifters.Add(entry.Key, entry.Value);
		}
		return savedGifters;
	}

	private void LoadRecentGifters(object recentGiftersObj)
	{
		Dictionary<string, object> recentGiftersDict = recentGiftersObj as Dictionary<string, object>;
		if (recentGiftersDict != null)
		{
			foreach (KeyValuePair<string, object> entry in recentGiftersDict)
			{
				// This is a direct unbox, so the stored value must already be a boxed long.
				// Anything else throws, and the catch in RestoreFromBlobData stops the load there.
				this._recentGifters[entry.Key] = (long)entry.Value;
			}
		}
	}

	/// <summary>
	/// Removes one gift by reference and removes its sender once the sender has no gifts left. The
	/// loop breaks right after the removal, so the modified list is never enumerated again.
	/// </summary>
	private void DeleteGift(Gift gift)
	{
		GiftSender giftSender;
		if (this._senders.TryGetValue(gift.fromId, out giftSender))
		{
			foreach (Gift existing in giftSender.gifts)
			{
				if (existing == gift)
				{
					giftSender.gifts.Remove(gift);
					if (giftSender.gifts.Count == 0)
					{
						this._senders.Remove(gift.fromId);
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Runs for the component's lifetime. The interval is re-read from runtime values each pass, so
	/// a changed value takes effect on the next wait (15 seconds by default).
	/// </summary>
	private IEnumerator DownloadGiftInboxBlobRegularly()
	{
		while (true)
		{
			if (SVNetStatus.IsOnline())
			{
				this.DownloadGiftInboxBlob(null);
			}
			this._downloadBlobInterval = SVZRuntime.Values.GetOrDefault("GiftInboxDownloadBlobInterval", this._downloadBlobInterval);
			yield return new WaitForSeconds(this._downloadBlobInterval);
		}
	}

	/// <summary>
	/// Does nothing, and does not invoke the callback, when offline, not Facebook-authenticated, or
	/// gifting is locked.
	/// </summary>
	public void DownloadGiftInboxBlob(Action<bool> callback = null)
	{
		if (!SVNetStatus.IsOnline() || !SocialManager.IsFacebookAuthenticated || !GiftInboxManager.IsUnlocked)
		{
			return;
		}
		SVSingletonBehaviour<MobileStorageManager>.Instance.GetAppendBlob(this.BlobName, this.PlayerID, true, delegate(List<string> pids, OrderedDictionary responseData)
		{
			// The response maps the blob name to per-key results. Only results whose status_code
			// text differs from "0.0" and that carry data.blob are parsed.
			OrderedDictionary blobs = (OrderedDictionary)responseData[this.BlobName];
			foreach (string key in blobs.Keys)
			{
				OrderedDictionary result = (OrderedDictionary)blobs[key];
				if (result.Contains("status_code") && result["status_code"].ToString() != "0.0")
				{
					if (result.Contains("data"))
					{
						OrderedDictionary data = (OrderedDictionary)result["data"];
						if (data.Contains("blob"))
						{
							string giftSenders = (string)data["blob"];
							this.ParseDownloadedGiftString(giftSenders);
						}
					}
				}
			}
			// The success callback reports true even when no blob held any gifts.
			if (callback != null)
			{
				callback(true);
			}
		}, delegate(string errorCode, string errorDescription)
		{
			SVDebugLog.SplunkLog("Gifting", "DownloadGiftError", string.Format("errorCode={0}&errorDescription={1}", errorCode, errorDescription));
			if (callback != null)
			{
				callback(false);
			}
		});
	}

	/// <summary>
	/// Wraps one gift in a single-list batch. With one batch, every recipient receives the same
	/// gifts.
	/// </summary>
	public void SendOneSameGiftToFriends(Gift gift, List<Friend> friends, bool sendFBNotif, Action<bool> callback = null)
	{
		List<Gift> list = new List<Gift>(1);
		list.Add(gift);
		this.SendSameGiftsToFriends(list, friends, sendFBNotif, callback);
	}

	public void SendSameGiftsToFriends(List<Gift> gifts, List<Friend> friends, bool sendFBNotif, Action<bool> callback = null)
	{
		List<List<Gift>> list = new List<List<Gift>>(1);
		list.Add(gifts);
		this.SendDifferentGiftsToFriends(list, friends, sendFBNotif, callback);
	}

	/// <summary>
	/// When gifts holds one list, every friend gets that list. Otherwise the lists are matched to
	/// recipients by position, as OnSentGifts does. A locked feature reports false, but null or
	/// empty inputs return without calling the callback.
	/// </summary>
	public void SendDifferentGiftsToFriends(List<List<Gift>> gifts, List<Friend> friends, bool sendFBNotif, Action<bool> callback = null)
	{
		if (!GiftInboxManager.IsUnlocked)
		{
			if (callback != null)
			{
				callback(false);
			}
			return;
		}
		if (gifts == null || friends == null || gifts.Count <= 0 || friends.Count <= 0)
		{
			return;
		}
		if (sendFBNotif)
		{
			List<string> fbids = new List<string>(0);
			for (int i = 0; i < friends.Count; i++)
			{
				if (!string.IsNullOrEmpty(friends[i].FBID))
				{
					fbids.Add(friends[i].FBID);
				}
			}
			this.SendFacebookNotification(fbids);
		}
		// Friends without a PlayerID are left out of the blob write, although push notifications
		// and tracking still see the full friends list.
		List<string> pids = new List<string>(friends.Count);
		for (int j = 0; j < friends.Count; j++)
		{
			if (!string.IsNullOrEmpty(friends[j].PlayerID))
			{
				pids.Add(friends[j].PlayerID);
			}
		}
		List<string> jsonBlobData = new List<string>(gifts.Count);
		for (int k = 0; k < gifts.Count; k++)
		{
			jsonBlobData.Add(this.PrepareGiftStringToSend(gifts[k]));
		}
		try
		{
			// One JSON entry per gift list is appended to every recipient's blob. The sent-gift
			// records and cooldowns are only written once the write succeeds.
			SVSingletonBehaviour<MobileStorageManager>.Instance.SaveAppendBlobMultiUser(this.BlobName, jsonBlobData, pids, delegate(List<string> successPIDs, OrderedDictionary responseData)
			{
				this.TrackSentGifts(friends, string.Empty);
				this.SendPushNotif(friends);
				this.OnSentGifts(gifts, pids);
				if (callback != null)
				{
					callback(true);
				}
			}, delegate(string errorCode, string errorDescription)
			{
				if (callback != null)
				{
					callback(false);
				}
				string blobData = string.Empty;
				for (int l = 0; l < jsonBlobData.Count; l++)
				{
					blobData += jsonBlobData[l];
				}
				SVDebugLog.SplunkLog("Gifting", "SendGiftError", string.Format("errorCode={0}&errorDescription={1}&blobData={2}", errorCode, errorDescription, blobData));
			});
		}
		catch (Exception ex)
		{
			SVDebugLog.SplunkLog("Gifting", "SendGiftException", ex.ToString());
			if (callback != null)
			{
				callback(false);
			}
		}
	}

	/// <summary>
	/// Produces a JSON object keyed by the sender's own PlayerID that holds a list of {item_id,
	/// count} entries, followed by '&amp;'. The '&amp;' separates entries once several senders have
	/// appended to the same blob.
	/// </summary>
	private string PrepareGiftStringToSend(List<Gift> gifts)
	{
		List<Dictionary<string, object>> giftList = new List<Dictionary<string, object>>(0);
		foreach (Gift gift in gifts)
		{
			Dictionary<string, object> giftDict = new Dictionary<string, object>();
			giftDict.Add("item_id", gift.item);
			giftDict.Add("count", gift.count);
			giftList.Add(giftDict);
		}
		Dictionary<string, object> payload = new Dictionary<string, object>();
		payload[this.PlayerID] = giftList;
		string json = Wellezo.Zdk.ZMiniJSON.Json.Serialize(payload);
		return json + "&";
	}

	/// <summary>
	/// Splits the blob on '&amp;' and drops empty pieces. For example,
	/// {"123":[{"item_id":"A","count":2}]}&amp; becomes AddGift("123", "A", 2). An entry that does
	/// not parse to a non-empty object ends the whole parse at once, and the receive tracking at
	/// the end is skipped too.
	/// </summary>
	private void ParseDownloadedGiftString(string giftSenders)
	{
		List<long> senderIds = new List<long>(0);
		string[] entries = giftSenders.Split(new char[]
		{
			'&'
		}, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < entries.Length; i++)
		{
			string entry = entries[i];
			Dictionary<string, object> parsed = Wellezo.Zdk.ZMiniJSON.Json.Deserialize(entry) as Dictionary<string, object>;
			if (parsed == null || parsed.Count < 1)
			{
				return;
			}
			foreach (string senderId in parsed.Keys)
			{
				List<object> giftList = parsed[senderId] as List<object>;
				if (giftList != null)
				{
					if (giftList.Count > 0)
					{
						for (int j = 0; j < giftList.Count; j++)
						{
							Dictionary<string, object> giftDict = giftList[j] as Dictionary<string, object>;
							if (giftDict != null && giftDict.Count > 0)
							{
								object message;
								// A "message" entry only has an effect when it comes from the CS
								// agent ID, where it opens a dialog. It never becomes a gift.
								if (giftDict.TryGetValue("message", out message))
								{
									if (senderId == GiftInboxManager.kCSAgentID)
									{
										this.ShowCSMessage((string)message);
									}
								}
								else
								{
									string itemId = giftDict.GetOrDefault("item_id", string.Empty);
									int count = giftDict.GetOrDefault("count", 0);
									this.AddGift(senderId, itemId, count, false);
								}
							}
						}
						// Sender IDs are converted to longs for tracking, so this assumes
						// non-agent IDs are numeric. The CS agent's ID is left out.
						if (senderId != GiftInboxManager.kCSAgentID)
						{
							senderIds.Add(Convert.ToInt64(senderId));
						}
					}
				}
			}
		}
		if (senderIds.Count > 0)
		{
			SVSingletonBehaviour<StatManager>.Instance.TrackMessage(senderIds, "request", "ok", "gifting_receive", string.Empty, string.Empty, SVTime.CurrentUnix().ToString());
		}
	}

	/// <summary>
	/// Skips sending while a low-memory window is open or the runtime kill switch is set. For
	/// example, a warning at time T with the default 3600 seconds suppresses notifications until T
	/// + 3600.
	/// </summary>
	private void SendFacebookNotification(List<string> fbids)
	{
		if (!GiftInboxManager.IsUnlocked)
		{
			Debug.LogError("FacebookGifting is not unlocked");
			return;
		}
		if (this._lastLowMemoryWarningTime + this._lowMemoryCheckDuration > SVTime.CurrentUnix() || SVZRuntime.Values.GetOrDefault("GiftInboxDisableFacebookNotification", false))
		{
			return;
		}
		Dictionary<string, string> requestData = new Dictionary<string, string>();
		requestData.Add("type", "gift_notif");
		// The callback is empty, so the result of the Facebook request is ignored.
		FacebookAuth.SendRequestToFacebookFriends(fbids.ToArray(), ZLoc.T2("Dialogs", "FriendsGifting_FB_Title", new object[0]), ZLoc.T2("Dialogs", "FriendsGifting_FB_Message", new object[0]), requestData, new BFCallback(delegate(Dictionary<string, object> data, string errorMessage)
		{
		}));
	}

	/// <summary>
	/// Stamps each recipient-and-item pair with the current time, which starts that item's cooldown
	/// for that recipient. Sending also removes the recipient from the recent-gifter list.
	/// </summary>
	public void OnSentGifts(List<List<Gift>> gifts, List<string> pids)
	{
		int index = 0;
		foreach (string pid in pids)
		{
			if (string.IsNullOrEmpty(pid))
			{
				continue;
			}
			else
			{
				SODictionary<SentGift> sentToPlayer;
				if (!this._sentGifts.TryGetValue(pid, out sentToPlayer))
				{
					sentToPlayer = new SODictionary<SentGift>();
					this._sentGifts.Add(pid, sentToPlayer);
				}
				List<Gift> giftsForPlayer;
				if (gifts.Count == 1)
				{
					giftsForPlayer = gifts[0];
				}
				else
				{
					// The index only advances for non-empty pids, so gifts[index] follows the
					// order of the non-empty IDs.
					giftsForPlayer = gifts[index];
				}
				foreach (Gift gift in giftsForPlayer)
				{
					SentGift sentGift = new SentGift();
					sentGift.item = gift.item;
					sentGift.count = gift.count;
					sentGift.timestamp = SVTime.CurrentUnix();
					sentToPlayer[sentGift.item] = sentGift;
				}
				this.RemoveRecentGifter(pid);
				index++;
			}
		}
		SVGameManager.SaveGameProgress();
	}

	/// <summary>
	/// Expired records are retired first, so an item whose cooldown has passed does not block a new
	/// send. It returns false only while a record for this recipient and item survives.
	/// </summary>
	public bool CanSendGift(string item, string pid)
	{
		this.RetireOldSentGifts(pid);
		bool result = true;
		SODictionary<SentGift> sentToPlayer;
		if (this._sentGifts.TryGetValue(pid, out sentToPlayer) && sentToPlayer.ContainsKey(item))
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Cooldown is giftSendCooldown hours × 3600. For example, 24 hours sent at time t can be
	/// removed once t + 86400 &lt; now. Items with no ProtoGift are never retired here. Keys are
	/// copied first because entries are removed during the loop.
	/// </summary>
	public void RetireOldSentGifts(string pid)
	{
		long now = SVTime.CurrentUnix();
		SODictionary<SentGift> sentToPlayer;
		if (this._sentGifts.TryGetValue(pid, out sentToPlayer))
		{
			List<string> items = new List<string>(sentToPlayer.Keys);
			foreach (string item in items)
			{
				long cooldownSeconds = 0L;
				ProtoGift giftData = this.GetGiftData(item);
				if (giftData != null)
				{
					cooldownSeconds = giftData.giftSendCooldown * 3600L;
					if (sentToPlayer[item].timestamp + cooldownSeconds < now)
					{
						sentToPlayer.Remove(item);
					}
				}
			}
			// Drops the empty per-recipient table so it is not saved or checked again.
			if (sentToPlayer.Count == 0)
			{
				this._sentGifts.Remove(pid);
			}
		}
	}

	/// <summary>
	/// A gift expires when it is older than the global age limit since receipt, or when its own
	/// expirationTimestamp has passed. A timestamp of 0 means that rule does not apply to the gift.
	/// Keys are copied first, and each gift list is walked backwards, because entries are removed
	/// during the loop.
	/// </summary>
	public void RemoveExpiredReceivedGifts()
	{
		long now = SVTime.CurrentUnix();
		List<string> senderIds = new List<string>(this._senders.Keys);
		if (senderIds != null)
		{
			foreach (string senderId in senderIds)
			{
				if (this._senders[senderId] != null && this._senders[senderId].gifts != null)
				{
					GiftSender giftSender = this._senders[senderId];
					int count = giftSender.gifts.Count;
					for (int i = count - 1; i >= 0; i--)
					{
						Gift gift = giftSender.gifts[i];
						bool expired = false;
						// With the default 1814400 seconds, a gift received at time t is removed
						// once now − t > 1814400.
						if (gift.receivedTimestamp != 0L && now - gift.receivedTimestamp > this._allGiftsExpirationSeconds)
						{
							expired = true;
						}
						if (gift.expirationTimestamp != 0L && gift.expirationTimestamp < now)
						{
							expired = true;
						}
						if (expired)
						{
							this._senders[senderId].gifts.Remove(gift);
						}
					}
					// Removes senders whose gift lists are now empty. Senders with a null list are
					// left in place.
					if (this._senders[senderId].gifts.Count <= 0)
					{
						this._senders.Remove(senderId);
					}
				}
			}
		}
		SVGameManager.SaveGameProgress();
	}

	/// <summary>
	/// Only requests of type "gift" are handled, and returning true marks the request as consumed.
	/// A missing count becomes 0, and AddGift then drops a 0-count gift unless the sender is the CS
	/// agent.
	/// </summary>
	private bool OnRequestReceived(FacebookRequestObject request)
	{
		FbDebug.Log("GiftInboxManager.OnRequestReceived");
		if (request.RequestType != "gift")
		{
			return false;
		}
		string item = request.GetData<string>("item");
		string countText = request.GetData<string>("count");
		int count = (!string.IsNullOrEmpty(countText)) ? Convert.ToInt32(countText) : 0;
		this.AddGift(request.fromId, item, count, false);
		return true;
	}

	/// <summary>
	/// Adds one gift entry after several gates. Gifting must be unlocked, both IDs must be present,
	/// and the item must be a known inventory item (or, for the CS agent only, a market item with
	/// an icon). For other senders the count is capped by storage and lifetime limits. Any handler
	/// can veto the gift. It returns null when the gift is dropped.
	/// </summary>
	public Gift AddGift(string fromId, string itemid, int count, bool overrideGiftLimit = false)
	{
		if (!GiftInboxManager.IsUnlocked)
		{
			return null;
		}
		if (string.IsNullOrEmpty(itemid) || string.IsNullOrEmpty(fromId))
		{
			return null;
		}
		SODictionary<ProtoInventoryItem> inventoryItems;
		try
		{
			inventoryItems = SVProtoDatabase.GetSODictionaryByType<ProtoInventoryItem>(true);
		}
		catch (Exception ex)
		{
			SVDebugLog.SplunkLogSampled("GiftInboxManager::AddGift threw an exception! Processing itemid: " + itemid, "UnknownException", ex.ToString());
			return null;
		}
		if (inventoryItems == null)
		{
			SVDebugLog.SplunkLogSampled("GiftInboxManager::AddGift couldn't get ProtoInventoryItem! It was returned null. Processing itemid: " + itemid, "UnknownError", string.Empty);
			return null;
		}
		string iconName = null;
		ProtoInventoryItem protoInventoryItem;
		if (inventoryItems.TryGetValue(itemid, out protoInventoryItem))
		{
			iconName = protoInventoryItem.icon;
		}
		else
		{
			if (fromId != GiftInboxManager.kCSAgentID)
			{
				return null;
			}
			IProtoMarketItem marketItem = SVProtoDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemid);
			if (marketItem == null || string.IsNullOrEmpty(marketItem.marketIcon))
			{
				return null;
			}
			iconName = marketItem.marketIcon;
		}
		long expirationSeconds = 0L;
		// The CS agent and overrideGiftLimit skip every cap. This also lets such gifts keep a
		// count of 0 or less.
		if (!overrideGiftLimit && fromId != GiftInboxManager.kCSAgentID)
		{
			ProtoGift giftData = this.GetGiftData(itemid);
			// A giftMaxStorage of 0 marks the item as not giftable, and a negative value means no
			// storage cap.
			if (giftData == null || giftData.giftMaxStorage == 0)
			{
				Debug.LogError("Gifting: Item is not giftable " + itemid);
				return null;
			}
			// CountGifts counts gift entries, not their summed counts. For example, max 5 with 3
			// stored and count 4 lowers the count to 5 − 3 = 2.
			int storedCount = this.CountGifts(itemid);
			int maxStorage = (giftData.giftMaxStorage <= 0) ? int.MaxValue : giftData.giftMaxStorage;
			if (storedCount + count > maxStorage)
			{
				count = maxStorage - storedCount;
			}
			if (giftData.giftLifetimeLimit > 0)
			{
				int receivedSoFar;
				if (!this._giftLifetime.TryGetValue(itemid, out receivedSoFar))
				{
					receivedSoFar = 0;
				}
				// For example, a lifetime limit of 10 with 9 already received lowers the count to
				// 1. Once the limit is reached, the count becomes 0 or less and the gift is
				// dropped below.
				int remaining = giftData.giftLifetimeLimit - receivedSoFar;
				if (count > remaining)
				{
					count = remaining;
				}
			}
			if (giftData.giftExpirationHours > 0)
			{
				expirationSeconds = giftData.giftExpirationHours * 3600L;
			}
			if (count <= 0)
			{
				return null;
			}
		}
		if (SVGameNotifications.RaiseVetoReceivedGift(itemid))
		{
			return null;
		}
		long now = SVTime.CurrentUnix();
		Gift gift = new Gift();
		gift.item = itemid;
		gift.count = count;
		// The expiry is only set when the item's data gives positive expiration hours. Otherwise
		// it stays 0, and only the global age limit applies.
		gift.expirationTimestamp = ((expirationSeconds != 0L) ? (now + expirationSeconds) : 0L);
		gift.receivedTimestamp = now;
		gift.fromId = fromId;
		gift.iconName = iconName;
		GiftSender giftSender;
		if (!this._senders.TryGetValue(fromId, out giftSender))
		{
			giftSender = new GiftSender();
			giftSender.playerID = fromId;
			// The friend may still be null here if the friend list has not arrived. Later readers
			// resolve it lazily.
			giftSender.friend = this.GetFriend(giftSender);
			this._senders.Add(fromId, giftSender);
		}
		giftSender.gifts.Add(gift);
		this.NewGiftsCount++;
		SVGameNotifications.RaiseGiftReceived(itemid);
		// Marks the sender as a recent gifter. Sending them a gift back in OnSentGifts clears the
		// mark.
		this._recentGifters[fromId] = now;
		// Adds the stored count to the lifetime total, so later AddGift calls are capped by it.
		this.HandleLifetimeLimit(gift.item, gift.count);
		TreasureChest_River.Spawn();
		SVGameManager.SaveGameProgress();
		return gift;
	}

	/// <summary>
	/// Counts gift entries across all senders, optionally only those for one item. A null itemId
	/// counts everything.
	/// </summary>
	public int CountGifts(string itemId = null)
	{
		int count = 0;
		if (this._senders.Count > 0)
		{
			foreach (GiftSender sender in this._senders.Values)
			{
				if (sender.gifts != null && sender.gifts.Count > 0)
				{
					foreach (Gift gift in sender.gifts)
					{
						if (itemId == null || gift.item == itemId)
						{
							count++;
						}
					}
				}
			}
		}
		return count;
	}

	/// <summary>
	/// Returns an empty list while friends are still pending. Senders that cannot be matched to a
	/// named Friend are skipped, so their gifts stay in the inbox but are hidden.
	/// </summary>
	public List<Gift> GetGiftsToAccept()
	{
		List<Gift> giftsToAccept = new List<Gift>(0);
		if (this.WaitingForFriends())
		{
			return giftsToAccept;
		}
		if (this._senders.Count > 0)
		{
			foreach (GiftSender sender in this._senders.Values)
			{
				if (sender.friend == null)
				{
					sender.friend = this.GetFriend(sender);
					if (sender.friend == null)
					{
						continue;
					}
				}
				if (sender.gifts != null && sender.gifts.Count > 0)
				{
					foreach (Gift gift in sender.gifts)
					{
						giftsToAccept.Add(gift);
					}
				}
			}
		}
		return giftsToAccept;
	}

	/// <summary>
	/// Uses the same sender filter as GetGiftsToAccept but does not check the friends-pending flag.
	/// </summary>
	public bool AnyGiftsWithValidFriendToAccept()
	{
		if (this._senders.Count > 0)
		{
			foreach (GiftSender sender in this._senders.Values)
			{
				if (sender.friend == null)
				{
					sender.friend = this.GetFriend(sender);
					if (sender.friend == null)
					{
						continue;
					}
				}
				if (sender.gifts != null && sender.gifts.Count > 0)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Friends are cached on the sender the first time they resolve, so the lookup is not repeated.
	/// </summary>
	public List<Friend> GetGiftSenderFriends()
	{
		List<Friend> senderFriends = new List<Friend>(0);
		if (this._senders != null)
		{
			foreach (GiftSender sender in this._senders.Values)
			{
				if (sender.friend == null)
				{
					sender.friend = this.GetFriend(sender);
					if (sender.friend == null)
					{
						continue;
					}
				}
				senderFriends.Add(sender.friend);
			}
		}
		return senderFriends;
	}

	/// <summary>
	/// Counts senders regardless of whether they resolve to a friend, unlike the accept lists.
	/// </summary>
	public bool HasReceivedAnyGifts()
	{
		return this._senders.Count > 0;
	}

	public List<bool> AcceptGifts(List<Gift> gifts)
	{
		List<bool> results = new List<bool>(gifts.Count);
		for (int i = 0; i < gifts.Count; i++)
		{
			results.Add(this.AcceptGift(gifts[i]));
		}
		return results;
	}

	/// <summary>
	/// The thank goes out without a Facebook notification. Any mismatch in the result shape is
	/// reported as false.
	/// </summary>
	public bool AcceptGiftAndThank(Gift gift, Friend friend)
	{
		List<Friend> friends = new List<Friend>(1);
		friends.Add(friend);
		List<Gift> gifts = new List<Gift>(1);
		gifts.Add(gift);
		List<bool> results = this.AcceptGiftsAndThank(gifts, friends, false);
		if (results == null || results.Count != 1)
		{
			return false;
		}
		return results[0];
	}

	/// <summary>
	/// Requires gifts and friends of equal length, paired by index, and returns null otherwise.
	/// Each accepted, thankable gift from a non-agent friend whose cooldown allows it is queued as
	/// a thank-you of the same item. All thank-yous then go out as one batch of per-friend gift
	/// lists.
	/// </summary>
	public List<bool> AcceptGiftsAndThank(List<Gift> gifts, List<Friend> friends, bool sendFBNotif = true)
	{
		if (gifts == null || friends == null || friends.Count != gifts.Count)
		{
			return null;
		}
		List<Friend> thankFriends = new List<Friend>(0);
		List<List<Gift>> thankGifts = new List<List<Gift>>(0);
		List<bool> results = new List<bool>(gifts.Count);
		for (int i = 0; i < gifts.Count; i++)
		{
			bool accepted = this.AcceptGift(gifts[i]);
			results.Add(accepted);
			bool thankable = false;
			ProtoGift giftData = this.GetGiftData(gifts[i].item);
			if (giftData != null && giftData.isThankable)
			{
				thankable = true;
			}
			// The checks run in order and stop at the first false, so CanSendGift (which retires
			// old records) only runs for accepted gifts from non-agent senders.
			bool shouldThank = friends[i].PlayerID != null && friends[i].PlayerID != GiftInboxManager.kCSAgentID && accepted && this.CanSendGift(gifts[i].item, friends[i].PlayerID) && thankable;
			if (shouldThank)
			{
				int j;
				// Finds the friend's existing slot. When j reaches the list length, the friend is
				// new and gets a new slot.
				for (j = 0; j < thankFriends.Count; j++)
				{
					if (thankFriends[j].PlayerID == friends[i].PlayerID)
					{
						break;
					}
				}
				if (j >= thankFriends.Count)
				{
					thankFriends.Add(friends[i]);
					List<Gift> friendGifts = new List<Gift>(1);
					friendGifts.Add(gifts[i]);
					thankGifts.Add(friendGifts);
				}
				else
				{
					// Each item is returned at most once per friend in a batch, even when several
					// gifts of that item were accepted.
					bool alreadyAdded = false;
					for (int k = 0; k < thankGifts[j].Count; k++)
					{
						if (gifts[i].item == thankGifts[j][k].item)
						{
							alreadyAdded = true;
							break;
						}
					}
					if (!alreadyAdded)
					{
						thankGifts[j].Add(gifts[i]);
					}
				}
			}
		}
		// thankFriends and thankGifts have the same length and order. An empty batch makes
		// SendDifferentGiftsToFriends return without sending.
		this.SendDifferentGiftsToFriends(thankGifts, thankFriends, sendFBNotif, null);
		return results;
	}

	/// <summary>
	/// Items that are not in the inventory table can only be accepted as market items from the CS
	/// agent, through AcceptBuildingCSGift. An inventory gift is only granted if the resulting
	/// count fits the item limit, and a limit of 0 means no limit. For example, with 8 held, a gift
	/// of 3 and a limit of 10, 8 + 3 = 11 &gt; 10, so it is refused and the gift stays in the
	/// inbox.
	/// </summary>
	private bool AcceptGift(Gift gift)
	{
		SODictionary<ProtoInventoryItem> inventoryItems = SVProtoDatabase.GetSODictionaryByType<ProtoInventoryItem>(true);
		ProtoInventoryItem protoInventoryItem;
		if (!inventoryItems.TryGetValue(gift.item, out protoInventoryItem))
		{
			IProtoMarketItem marketItem = SVProtoDatabase.GetDataByTypeAndId<IProtoMarketItem>(gift.item);
			if (marketItem != null && gift.fromId == GiftInboxManager.kCSAgentID)
			{
				this.AcceptBuildingCSGift(gift);
				return true;
			}
			return false;
		}
		else
		{
			int itemLimit = VaultManager.GetItemLimit(protoInventoryItem);
			if (GameInventoryManager.Instance.GetCount(GameInventoryManager.Currency, gift.item) + gift.count <= itemLimit || itemLimit == 0)
			{
				GameInventoryManager.Instance.Add(GameInventoryManager.Currency, gift.item, gift.count, "gift/accept", true);
				this.DeleteGift(gift);
				this.LastAcceptedTimestamp = SVTime.CurrentUnix();
				SVGameNotifications.RaiseFriendGiftAccepted(gift.item, gift.count);
				SVGameManager.SaveGameProgress();
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Grants the item as a CS building instead of an inventory item. The same removal, timestamp,
	/// notification and save steps as an inventory acceptance follow.
	/// </summary>
	private void AcceptBuildingCSGift(Gift gift)
	{
		SVSingletonBehaviour<CSGrantManager>.Instance.AddOrRemoveCSGrantBuilding(gift.item, gift.count);
		this.DeleteGift(gift);
		this.LastAcceptedTimestamp = SVTime.CurrentUnix();
		SVGameNotifications.RaiseFriendGiftAccepted(gift.item, gift.count);
		SVGameManager.SaveGameProgress();
	}

	/// <summary>
	/// Keys are collected first and removed afterwards, because the dictionary cannot change while
	/// it is being enumerated. This runs once, on game load.
	/// </summary>
	private void ExpireRecentGifters()
	{
		List<string> expired = new List<string>(0);
		long now = SVTime.CurrentUnix();
		foreach (KeyValuePair<string, long> entry in this._recentGifters)
		{
			if (now - entry.Value > GiftInboxManager._kRecentGifterTimeoutSeconds)
			{
				expired.Add(entry.Key);
			}
		}
		foreach (string pid in expired)
		{
			this._recentGifters.Remove(pid);
		}
	}

	/// <summary>
	/// Saves progress only when an entry was actually removed.
	/// </summary>
	public bool RemoveRecentGifter(string pid)
	{
		long timestamp;
		if (this._recentGifters.TryGetValue(pid, out timestamp))
		{
			this._recentGifters.Remove(pid);
			SVGameManager.SaveGameProgress();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Checks the timeout here as well, because stale entries are only pruned at game load. 1209600
	/// seconds is 14 days.
	/// </summary>
	public bool IsRecentGifter(string pid)
	{
		long timestamp;
		return this._recentGifters.TryGetValue(pid, out timestamp) && SVTime.CurrentUnix() - timestamp < GiftInboxManager._kRecentGifterTimeoutSeconds;
	}

	/// <summary>
	/// Fisher–Yates shuffle in place. Each step swaps position n with a random index from 0 to n. A
	/// new Random is created on every call.
	/// </summary>
	public static void Shuffle(List<Friend> list)
	{
		System.Random random = new System.Random();
		int n = list.Count;
		while (n > 1)
		{
			n--;
			int index = random.Next(n + 1);
			Friend value = list[index];
			list[index] = list[n];
			list[n] = value;
		}
	}

	/// <summary>
	/// Picks up to maxfriends randomly chosen app friends with non-blank names and adds a gift from
	/// each. The sender ID is the first non-empty of PlayerID, ZID and FBID. A friend with none of
	/// these gives an empty ID, which AddGift rejects.
	/// </summary>
	public void AddFakeGiftsFromRealFriends(string itemid, int count, int maxfriends, bool overrideGiftLimit = false)
	{
		SocialManager socialManager = SVSingletonBehaviour<SocialManager>.Instance;
		if (socialManager == null)
		{
			return;
		}
		List<Friend> friends = new List<Friend>(0);
		foreach (Friend friend in socialManager.AppUserFriends.Values)
		{
			if (friend.Name == null || friend.Name.Trim() == string.Empty)
			{
				continue;
			}
			friends.Add(friend);
		}
		if (friends.Count == 0)
		{
			return;
		}
		GiftInboxManager.Shuffle(friends);
		for (int i = 0; i < maxfriends && i < friends.Count; i++)
		{
			string fromId = string.Empty;
			if (!string.IsNullOrEmpty(friends[i].PlayerID))
			{
				fromId = friends[i].PlayerID;
			}
			else if (!string.IsNullOrEmpty(friends[i].ZID))
			{
				fromId = friends[i].ZID;
			}
			else if (!string.IsNullOrEmpty(friends[i].FBID))
			{
				fromId = friends[i].FBID;
			}
			this.AddGift(fromId, itemid, count, overrideGiftLimit);
		}
		SVGameManager.SaveGameProgress();
	}

	/// <summary>
	/// Passes overrideGiftLimit, although AddGift already skips the caps for the agent ID.
	/// </summary>
	public void AddGiftAsCSAgent(string itemid, int count)
	{
		this.AddGift(GiftInboxManager.kCSAgentID, itemid, count, true);
		SVGameManager.SaveGameProgress();
	}

	/// <summary>
	/// Only one CS message dialog is open at a time. Messages that arrive while one is showing are
	/// dropped, and the flag clears when the dialog's OK callback runs.
	/// </summary>
	private void ShowCSMessage(string message)
	{
		if (string.IsNullOrEmpty(message) || this._showingCSMessage)
		{
			return;
		}
		this._showingCSMessage = true;
		string title = ZLoc.T2("Dialogs", "GiftInbox_CSGrant_Message_Title", new object[0]);
		string okText = ZLoc.T2("Dialogs", "OK", new object[0]);
		SVGenericDialog.Open(title, message, okText, delegate
		{
			this._showingCSMessage = false;
		}, null);
	}

	/// <summary>
	/// The PlayerIDs are parsed as longs for tracking. The click count uses the full friends list,
	/// including friends that were skipped.
	/// </summary>
	private void TrackSentGifts(List<Friend> friends, string sendkey = "")
	{
		long now = SVTime.CurrentUnix();
		List<long> playerIds = new List<long>(0);
		foreach (Friend friend in friends)
		{
			if (friend == null || string.IsNullOrEmpty(friend.PlayerID))
			{
				continue;
			}
			playerIds.Add(Convert.ToInt64(friend.PlayerID));
		}
		if (playerIds.Count > 0)
		{
			if (!string.IsNullOrEmpty(sendkey))
			{
				Dictionary<string, object> message = new Dictionary<string, object>
				{
					{
						"toZidList",
						playerIds
					}
				};
				SVSingletonBehaviour<StatManager>.Instance.TrackMessageSendkey(sendkey, "ok", message);
			}
			else
			{
				SVSingletonBehaviour<StatManager>.Instance.TrackMessage(playerIds, "request", "ok", "gifting_send", string.Empty, string.Empty, now.ToString());
			}
			SVSingletonBehaviour<StatManager>.Instance.TrackCount("hud_clicks", "social", "gifting", "click_send", string.Empty, friends.Count.ToString(), 1);
		}
	}

	private void SendPushNotif(List<Friend> friends)
	{
		// Returns without any push notifications when the experiment variant is 3.
		int experimentVariant = ExperimentManager.GetExperimentVariant("castlem_gift_channel");
		if (experimentVariant == 3)
		{
			return;
		}
		SocialManager socialManager = SVSingletonBehaviour<SocialManager>.Instance;
		NotificationManager notificationManager = SVSingletonBehaviour<NotificationManager>.Instance;
		// The sender's name goes into every message, so nothing is sent without it.
		if (socialManager == null || notificationManager == null || string.IsNullOrEmpty(socialManager.PlayerName))
		{
			return;
		}
		foreach (Friend friend in friends)
		{
			// Only friends with an SNZID can receive a push, and the title is localized in the
			// friend's language.
			if (friend == null || string.IsNullOrEmpty(friend.SNZID))
			{
				continue;
			}
			Dictionary<string, object> message = new Dictionary<string, object>
			{
				{
					"friendName",
					socialManager.PlayerName
				}
			};
			string title = friend.LocalizeInFriendLanguage("App", "gifting_notif_title", null);
			notificationManager.PushNotification(friend.SNZID, 501122, friend.LanguageLocale, title, "App", "gifting_notif", message, "gifting_send", string.Empty);
			WellezoDebug.Log("Gifting notif sent to target: " + friend.SNZID);
		}
	}

	/// <summary>
	/// Keeps a running received total per item. For example, with a limit of 10, a total of 8 plus
	/// 2 reaches 10 and raises the limit-reached event.
	/// </summary>
	private void HandleLifetimeLimit(string itemId, int count)
	{
		int total;
		if (!this._giftLifetime.TryGetValue(itemId, out total))
		{
			total = 0;
		}
		total += count;
		this._giftLifetime[itemId] = total;
		ProtoGift giftData = this.GetGiftData(itemId);
		if (giftData != null && giftData.giftLifetimeLimit > 0 && total >= giftData.giftLifetimeLimit)
		{
			SVGameNotifications.RaiseGiftingLimitReached(itemId);
		}
	}

	/// <summary>
	/// Items without gift data, or with a limit of 0 or less, never count as having reached the
	/// limit.
	/// </summary>
	public bool ReachedLifetimeLimit(string itemId)
	{
		ProtoGift giftData = this.GetGiftData(itemId);
		if (giftData == null)
		{
			return false;
		}
		if (giftData.giftLifetimeLimit <= 0)
		{
			return false;
		}
		int received;
		if (!this._giftLifetime.TryGetValue(itemId, out received))
		{
			received = 0;
		}
		return received >= giftData.giftLifetimeLimit;
	}

	/// <summary>
	/// Gift rules are stored under the "gift_" prefix followed by the inventory item ID.
	/// </summary>
	public ProtoGift GetGiftData(string itemid)
	{
		string id = GiftInboxManager.giftDataPrefix + itemid;
		ProtoGift giftData = SVProtoDatabase.GetDataByTypeAndId<ProtoGift>(id);
		return giftData;
	}

	public void TesterDownload()
	{
		this.DownloadGiftInboxBlob(null);
	}

	/// <summary>
	/// Sends two gifts to the player's own ID, so the next download reads them back into this
	/// inbox.
	/// </summary>
	public void TesterSend()
	{
		Friend self = new Friend(this.PlayerID, null);
		List<Gift> gifts = new List<Gift>(0);
		Gift gift = new Gift();
		gift.item = "SpeedSpell_01";
		gift.count = 4;
		Gift gift2 = new Gift();
		gift2.item = "Boost_POI_Speedup";
		gift2.count = 5;
		gifts.Add(gift);
		gifts.Add(gift2);
		List<Friend> friends = new List<Friend>(0);
		friends.Add(self);
		this.SendSameGiftsToFriends(gifts, friends, false, null);
	}

	/// <summary>
	/// Sender ID for gifts granted by customer support. Such gifts skip the caps, may carry
	/// messages, and are never thanked.
	/// </summary>
	public const string kCSAgentID = "CS_Agent";

	private const string kLogGroup = "GiftInboxManager";

	private const string giftDataPrefix = "gift_";

	private const long _kRecentGifterTimeoutSeconds = 1209600L;

	/// <summary>
	/// Recomputed in Start from _allGiftsExpirationDays. The default is 21 × 86400 seconds.
	/// </summary>
	private long _allGiftsExpirationSeconds = 1814400L;

	private long _allGiftsExpirationDays = 21L;

	private long _lastAcceptedTimestamp;

	/// <summary>
	/// Received gifts keyed by sender ID. A sender is removed once its gift list becomes empty.
	/// </summary>
	private SODictionary<GiftSender> _senders = new SODictionary<GiftSender>();

	/// <summary>
	/// Sent-gift records keyed by recipient PlayerID, then by item. Each entry holds the send time
	/// that the cooldown is measured from.
	/// </summary>
	private SODictionary<SODictionary<SentGift>> _sentGifts = new SODictionary<SODictionary<SentGift>>();

	/// <summary>
	/// Lifetime received counts per item. They only grow, and they are saved to the blob.
	/// </summary>
	private SODictionary<int> _giftLifetime = new SODictionary<int>();

	/// <summary>
	/// Last gift time per sender, in Unix seconds.
	/// </summary>
	private SODictionary<long> _recentGifters = new SODictionary<long>();

	/// <summary>
	/// Starts as true, so nothing can be accepted until the friends-ready event has run.
	/// </summary>
	private bool _waitingForFriends = true;

	private bool _facebookFriendsReady;

	private bool _downloadingGiftInboxBlob;

	private float _downloadBlobInterval = 15f;

	private long _lowMemoryCheckDuration = 3600L;

	private long _lastLowMemoryWarningTime;

	private bool _showingCSMessage;

	/// <summary>
	/// Raised by one for each added gift and saved. This class only resets it through the setter.
	/// </summary>
	private int _newGiftsCount;
}
