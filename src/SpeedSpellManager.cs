/*
 * Manages the speed spell's unlock, onboarding and friend-gift top-ups. An experiment picks one of
 * two onboarding paths: a two-dialog coroutine, or a quest-based path in which
 * CheckAndSendFakeGifts first grants fake gifts and a river chest, and
 * StartFTUEIfNeededThenDoAction later accepts them and waits for a visible quest to show its
 * dialog. Start hooks level-up, friend, invite, gift-veto and spell-use events into these
 * handlers, and several handlers unhook themselves once their work is done. The FTUE flags and the
 * last-use time persist through the user blob.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using ProtoBuf;


public class SpeedSpellManager : SVSingletonBehaviour<SpeedSpellManager>, IUserBlobCallbacks2 {
	
	private bool _ftueSeen = false;
	public bool FTUESeen
	{
		get { return _ftueSeen; }
		private set { _ftueSeen = value; }
	}
	
	/// <summary>
	/// Unix seconds of the last speed spell use, set by OnSpeedSpellUse. While it stays 0, the
	/// elapsed time equals the current Unix time, so any ordinary lapse setting counts as lapsed.
	/// </summary>
	private long _lastSpeedSpellUsedTimestamp = 0;

	/// <summary>
	/// Minutes per castlem_speedspell_time variant: variants 0 and 1 give 60, variant 2 gives 120.
	/// </summary>
	private int[] _speedSpellTime = new int[] { 60, 60, 120 };
	
	public static string SpeedSpellCurrency
	{
		get { return (string)SVProtoDatabase.GetSetting("SpeedSpellCurrency"); }
	}

	public static int CurrentSpeedSpellInInventory
	{
		get 
		{
			return GameInventoryManager.Instance.GetCount(GameInventoryManager.Currency, SpeedSpellCurrency);
		}
	}

	public static bool IsInQuestBasedFTUEExperiment {
		get { return ExperimentManager.GetExperimentVariant("castlem_speedspell_ftue") == 2; }
	}

	public bool IsSeniorParticipantInQuestBasedFTUE {
		get { return IsInQuestBasedFTUEExperiment && ExperimentManager.GetExperimentVariant("castlem_speedspell_ftue_senior") == 2; }
	}

	/// <summary>
	/// Lets data expressions ask whether the quest-based FTUE is active; yields false while no
	/// instance exists.
	/// </summary>
	public static object shouldSpawnQuickSpellFTUE(object[] args) {
		ProtoExpression.CheckArgCount("shouldSpawnQuickSpellFTUE", args);
		SpeedSpellManager sm = SpeedSpellManager.Instance;
		if (sm != null) {
			return sm.QuestBasedFTUEActivated;
		}
		return false;
	}

	[ProtoExpressionMethodTableSetup]
	static void ProtoExpressionInit() {
		ProtoExpression.RegisterFunction("shouldSpawnQuickSpellFTUE", "", shouldSpawnQuickSpellFTUE);
	}

	public bool HasLapsedInUseOfSpeedSpell {
		get {
			// The setting is cast to int, so it must be stored as an int. With a setting of 86400
			// and a last use 100000 seconds ago, 100000 >= 86400 and the player counts as lapsed.
			return (SVTime.CurrentUnix() - _lastSpeedSpellUsedTimestamp) >= (int)SVProtoDatabase.GetSetting("SpeedSpellLapsedTime");
		}
	}

	private bool _grantedQuestBasedFTUESpells = false;
	public bool GrantedQuestBasedFTUESpells {
		get { return _grantedQuestBasedFTUESpells; }
		set { _grantedQuestBasedFTUESpells = value; }
	}

	private bool _questBasedFTUEActivated = false;
	public bool QuestBasedFTUEActivated {
		get { return _questBasedFTUEActivated; }
		set { _questBasedFTUEActivated = value; }
	}

	private bool _alreadySeenQuestBasedFTUEDialog = false;
	public bool AlreadySeenQuestBasedFTUEDialog {
		get { return _alreadySeenQuestBasedFTUEDialog; }
		set { _alreadySeenQuestBasedFTUEDialog = value; }
	}

	public void Awake() {
		SVSingletonBehaviour<SVGameManager>.Instance.RegisterComponentForUserBlob(this);
	}
	
	void Start() {
		// OnDestroy removes these same five handlers; removing a handler that already unhooked
		// itself is a no-op for C# events.
		SVLevelManager.LevelUp += OnLevelUp;
		SocialManager.OnFacebookFriendsReady += CheckAndSendFakeGifts;
		SocialManager.OnFacebookSuccessfulInvite += OnSuccessfulInvite;
        SVGameNotifications.VetoReceivedGift += OnVetoReceivedGift;
        SVEngineNotifications.SpeedSpell += OnSpeedSpellUse;
	}
	
	void OnDestroy() {
		SVLevelManager.LevelUp -= OnLevelUp;
		SocialManager.OnFacebookFriendsReady -= CheckAndSendFakeGifts;
		SocialManager.OnFacebookSuccessfulInvite -= OnSuccessfulInvite;
        SVGameNotifications.VetoReceivedGift -= OnVetoReceivedGift;
        SVEngineNotifications.SpeedSpell -= OnSpeedSpellUse;
	}
	
	public static int MaxStorage {
		get {
			// A MaxStorage of 0, when no matching gift prototype exists, is treated as uncapped by
			// CheckAndSendFakeGifts.
			string giftId = "gift_" + SpeedSpellCurrency;
			var gift = SVProtoDatabase.GetDataByTypeAndId<ProtoGift>(giftId);
			if (gift != null) {
				return gift.giftMaxStorage;	
			}
			return 0;
		}
	}
	
	public int SpeedSpellTimeInMinutes
	{
		get {
			int variant = ExperimentManager.GetExperimentVariant("castlem_speedspell_time");
			// A negative or out-of-range variant logs an error and falls back to the first entry,
			// 60 minutes.
			if(variant < 0 || variant >= _speedSpellTime.Count()) {
				Debug.LogError("Invalid variant for castlem_speedspell_time! Defaulting to 0.");
				return _speedSpellTime[0];
			}
			
			return _speedSpellTime[variant];
		}
	}
	
	public static bool IsSpeedSpellEnabled() {
		// Variant 2 is the on state, and the gift inbox must also be unlocked.
		return ExperimentManager.GetExperimentVariant("castlem_speedspell_onoff") == 2 && // ON State
			GiftInboxManager.IsUnlocked;
	}

	public static bool IsUnlocked {
		get {
			return SpeedSpellManager.IsSpeedSpellEnabled();
		}
	}
	
	private void OnSuccessfulInvite()
	{
		SocialManager sm = SocialManager.Instance;
		GiftInboxManager gim = GiftInboxManager.Instance;
		// Only friends with a Facebook id earn the gift. The install notification is raised only
		// when AddGift returns a gift, and the invite's timestamp is removed whether or not a gift
		// was added.
		List<string> successfulInvites = sm.GetSuccessfulInvites("SpeedSpell");
		foreach(var speedSpellInviteId in successfulInvites)
		{
			Friend friend = sm.GetFriendByZID(speedSpellInviteId);
			if((friend != null) && (!string.IsNullOrEmpty(friend.FBID)))
			{
				bool forced = ((sm.ForcedAppUserFriends != null) && (sm.ForcedAppUserFriends.Count > 0));
				Gift gift = gim.AddGift(speedSpellInviteId, "crown", 10, forced);
				if(gift != null)
					SVGameNotifications.RaiseFriendSuccessfulInstall("speed_spell");
			}
			sm.RemoveFriendTimeStamp(speedSpellInviteId, "SpeedSpell");
		}
	}
	
	/// <summary>
	/// The callback runs at once unless one of two onboarding branches takes over. In the quest
	/// branch, once spells are granted and the dialog is unseen, the call returns without ever
	/// invoking the callback. In the dialog branch, the coroutine invokes the callback after both
	/// dialogs close.
	/// </summary>
	public void StartFTUEIfNeededThenDoAction(System.Action callback)
	{
		if (IsUnlocked) {

			// If this race is participating in the quest based FTUE 
			if (IsInQuestBasedFTUEExperiment)
			{
				if (GrantedQuestBasedFTUESpells && !AlreadySeenQuestBasedFTUEDialog)
				{
					// This guard keeps repeated calls from accepting gifts again or adding the
					// QuestVisible handler twice.
					if (!QuestBasedFTUEActivated) {
						AcceptAllSpeedSpellGifts();
						SVEngineNotifications.QuestVisible += SVEngineNotifications_QuestVisible;
						QuestBasedFTUEActivated = true;
					}
					return;
				}
			}
			else if (!FTUESeen)
			{
				StartCoroutine(StartFTUE(callback));
				return;
			}
		}
		callback.InvokeSafe();
	}

	void SVEngineNotifications_QuestVisible (string questId, bool visible)
	{
		// Hidden-quest notifications are ignored; the first visible quest unhooks this handler,
		// marks both FTUE flags and shows that quest's dialog.
		if (visible) {
			SVEngineNotifications.QuestVisible -= SVEngineNotifications_QuestVisible;
			AlreadySeenQuestBasedFTUEDialog = true;
			FTUESeen = true;
			SVSingletonBehaviour<SVQuestManager>.Instance.ShowDialog(SVSingletonBehaviour<SVQuestManager>.Instance.GetQuest(questId));
		}
	}

	private IEnumerator StartFTUE(System.Action callback)
	{
		SVUIManager.Instance.OpenDialogByName("FTUE-QuickSpellDialog-a");
		// Polls once per frame until no dialog is open, so the second dialog, FTUESeen and the
		// callback all wait for the player to close the previous dialog.
		while(SVUIManager.Instance.AnyOpenDialogs())
			yield return null;
		SVUIManager.Instance.OpenDialogByName("FTUE-QuickSpellDialog-b");
		while(SVUIManager.Instance.AnyOpenDialogs())
			yield return null;
		
		FTUESeen = true;
		callback.InvokeSafe();
	}
	
	void OnLevelUp(SVLevelManager levelmanager, ProtoLevel level)
	{
		// Only reaching exactly the gate level triggers gifting, and it marks the call as coming
		// from a level-up.
		if (level.level == GiftInboxManager.LevelGate) {
			CheckAndSendFakeGifts(true);
		}		
	}
	
	void AcceptAllSpeedSpellGifts() {
		var gifts = GiftInboxManager.Instance.GetGiftsToAccept();
		// Walks backward so RemoveAt does not skip the element after each removal; only speed
		// spell gifts stay to be accepted.
		for (int i = gifts.Count - 1; i >= 0; i--) {
			if (gifts [i].item != (string)SVProtoDatabase.GetSetting ("SpeedSpellCurrency")) {
				gifts.RemoveAt(i);
			}
		}
		GiftInboxManager.Instance.AcceptGifts(gifts);
		GiftInboxManager.Instance.NewGiftsCount = 0; // Clear the notification count.
	}
	
	void CheckAndSendFakeGifts() {
		CheckAndSendFakeGifts(false);
	}
	void CheckAndSendFakeGifts(bool fromLevelUp) {
		
		// Unity's overloaded equality makes a destroyed component compare equal to null, which
		// this checks because static events can still call in.
		if( this == null )
			return;
		
		// The friends-ready hook fires this at most once. The level-up hook is removed below only
		// after the gate level is reached, so under the gate it keeps waiting.
		SocialManager.OnFacebookFriendsReady -= CheckAndSendFakeGifts;
		
		// If current level is less than gate level required to get speedspell do nothing
		if (SVSingletonBehaviour<SVLevelManager>.Instance != null && SVSingletonBehaviour<SVLevelManager>.Instance.Level < GiftInboxManager.LevelGate) {
			return;
		}
		
		// If we can't do anything return		
		SVLevelManager.LevelUp -= OnLevelUp;
		
		var gim = GiftInboxManager.Instance;
		if(gim == null)
			return;

		if (IsInQuestBasedFTUEExperiment) {

			// The quest-based grant happens once, on the gate level-up or for a senior participant
			// whose last use has lapsed. A senior participant who has not lapsed gets no grant
			// here but still reaches the regular top-up below.
			if (GrantedQuestBasedFTUESpells == false) {

				if (fromLevelUp || IsSeniorParticipantInQuestBasedFTUE) {

					var senior = IsSeniorParticipantInQuestBasedFTUE && HasLapsedInUseOfSpeedSpell;
					var doQuest = fromLevelUp || senior;
					if (doQuest && !GrantedQuestBasedFTUESpells) {

						// Do the FTUE gifting.
						gim.AddFakeGiftsFromRealFriends ((string)SVProtoDatabase.GetSetting ("SpeedSpellCurrency"), 2, 1, false);
						TreasureChest_River.Spawn ();
						TreasureChest_River.Reset ();

						GrantedQuestBasedFTUESpells = true;
					}
				}
			}
		} else {
			// check if ftue is seen
			if(!FTUESeen && CurrentSpeedSpellInInventory == 0)
			{
				gim.AddFakeGiftsFromRealFriends((string)SVProtoDatabase.GetSetting("SpeedSpellCurrency"),2,1);
				TreasureChest_River.Spawn();
				TreasureChest_River.Reset();
			return;
			}
		}
			
		// Exit if we don't have friends
		if (SocialManager.Instance != null && SocialManager.Instance.AppUserFriends.Count <= 0)
			return;
		
		// Check if storage capped
		if (MaxStorage > 0 && CurrentSpeedSpellInInventory >= MaxStorage)
		{
			return;
		}
		
		// Check if last gift accepted more than 2 days
		if ((SVTime.CurrentUnix() - gim.LastAcceptedTimestamp) > 2 * 24 * 60 * 60)
		{
			gim.AddFakeGiftsFromRealFriends(SpeedSpellCurrency, 1, 1);
		}
	}
	
	void OnVetoReceivedGift( SVGameNotifications.VetoEventArgs<string> args )
	{
		// While the spell is disabled, gifts of the speed spell currency are vetoed, and a veto
		// already set is never cleared. Once the spell is enabled, the handler unhooks itself for
		// good.
		if(IsSpeedSpellEnabled())
		{
			SVGameNotifications.VetoReceivedGift -= OnVetoReceivedGift;
		}
		else
		if(args.Vetoed == false)
		{
			args.Vetoed = (args.vetoData == SpeedSpellCurrency);
		}
	}

	void OnSpeedSpellUse(string itemId, int timeRemainingBeforeUse, int speedSpellInventoryCount)
	{
		// The item id and counts are ignored; only the time of use is recorded.
		_lastSpeedSpellUsedTimestamp = SVTime.CurrentUnix();
	}

	public Dictionary<string, object> GetBlobDataToSave()
	{
		var blobData = new Dictionary<string, object>();
		blobData ["ftueSeen"] = FTUESeen;
		blobData ["grantedQbFtueSpells"] = GrantedQuestBasedFTUESpells;
		blobData ["alreadySeenQbFTUEDialog"] = AlreadySeenQuestBasedFTUEDialog;
		blobData ["qbFTUEActivated"] = QuestBasedFTUEActivated;
		// This key holds the last speed spell use timestamp.
		blobData ["lssuts"] = _lastSpeedSpellUsedTimestamp;
		return blobData;
	}

	public void RestoreFromBlobData(Dictionary<string, object> dataTable) {
		// On an exception, fields assigned before the failing read keep their restored values and
		// the rest keep their current ones; the 0L default keeps the timestamp typed as long.
		try
		{
			FTUESeen = dataTable.GetOrDefault ("ftueSeen", false);
			GrantedQuestBasedFTUESpells = dataTable.GetOrDefault ("grantedQbFtueSpells", false);
			AlreadySeenQuestBasedFTUEDialog = dataTable.GetOrDefault ("alreadySeenQbFTUEDialog", false);
			QuestBasedFTUEActivated = dataTable.GetOrDefault ("qbFTUEActivated", false);
			_lastSpeedSpellUsedTimestamp = dataTable.GetOrDefault("lssuts", 0L);
		} catch {}
	}
}
