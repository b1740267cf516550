/*
 * Runs rewarded video ads through AdColony and the dialog that offers them, for three in-game
 * zones. Start builds the zone ID lists from defaults, settings and runtime values and configures
 * the ad library. ShowAdDialog picks a dialog stage from ad availability, loot table setup and a
 * per-zone cooldown timestamp. OnV4VCResult moves to the reward stage after a completed view and
 * re-shows the dialog, and GrantReward rolls and credits items and then returns to the no-view
 * stage. The stage, loot table, current zone and timestamps are shared state, and all of them are
 * saved to the user blob.
 */
using UnityEngine;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Zdk;
using Wellezo.Core.Zrt;

public class WatchToEarnManager : SVSingletonBehaviour<WatchToEarnManager>, IUserBlobCallbacks2
{
	private static readonly ZLogger.Logger log = new ZLogger.Logger(typeof(WatchToEarnManager));

	public string WatchToEarnDialogPrefab = "WatchToEarnDialog";

	/// <summary>
	/// Each experiment is read through GetExperimentVariant, and any variant above zero counts as
	/// on.
	/// </summary>
	private static string WatchToEarnEnabledExperimentName = "mar2015_watch2earn_onoff";
	private static string WatchToEarnOOCExperimentName = "mar2015_watch2earn_outofcurrency_onoff";
	private static string WatchToEarnLTExperimentName = "mar2015_watch2earn_loottables_onoff";

	/// <summary>
	/// This is the cached open dialog. DialogClosed clears it through the close delegate, so
	/// ShowAdDialog opens a new dialog only after the old one has closed.
	/// </summary>
	private WatchToEarnDialog watchToEarnDialog = null;

	private string AD_APP_VERSION = "version:1.0";
	private string AD_APP_ID = "YOUR_ADCOLONY_APP_ID";
	/// <summary>
	/// The zone index selects the entry, and payer status picks this list or the payer list. Start
	/// may replace entries with configured IDs.
	/// </summary>
	private string[] AD_NONPAYER_ZONE_IDS = {
		"YOUR_NONPAYER_ZONE_ID_1",
		"YOUR_NONPAYER_ZONE_ID_2"
	};
	private string[] AD_PAYER_ZONE_IDS = {
		"YOUR_PAYER_ZONE_ID_1",
		"YOUR_PAYER_ZONE_ID_2"
	};

	/// <summary>
	/// This is the zone of the last real offer, and it is -1 until one is made. ShowAdDialog(-1)
	/// re-shows this zone, and OnV4VCResult uses it as the timestamp index.
	/// </summary>
	private int currentZone = -1;
	private bool forceNoMoreAds = false;

	/// <summary>
	/// This is the window after a completed first view during which the subsequent-view table is
	/// offered. Once it ends, the first view is offered again.
	/// </summary>
	public int waitTime = 86400; // Seconds - default to 1 day (1 * 24 * 60 * 60)
	private bool musicMuted = false;
	private bool fxMuted = false;

	/// <summary>
	/// The tables are indexed by Zone value, so their order must match the enum: MAGNUS_HOUSE,
	/// OOC_DIALOG, then RIVER_MAID.
	/// </summary>
	public string[] LootTable_First = {
		"WatchToEarn_Magnus_First",
		"WatchToEarn_OOC_First",
		"WatchToEarn_RiverMaid_First",
	};
	public string[] LootTable_Subsequent = {
		"WatchToEarn_Magnus_Subsequent",
		"WatchToEarn_OOC_Subsequent",
		"WatchToEarn_RiverMaid_Subsequent",
	};

	/// <summary>
	/// Holds the Unix time of each zone's last completed first view. A value of 0 puts the window
	/// far in the past.
	/// </summary>
	private long[] timestamp = new long[(int)Zone.NUM_ZONES];
	/// <summary>
	/// The table is kept through the reward stage, so the dialog previews the same table that
	/// GrantReward rolls. An empty value means FallbackRewards.
	/// </summary>
	private string lootTable = string.Empty;
	private Dictionary<string, int> rewards;
	/// <summary>
	/// The first view's reward where a zone has no first-view table; lootTable is empty then.
	/// </summary>
	private static readonly Dictionary<string, int> FallbackRewards = new Dictionary<string, int> { { "crown", 2 } };

	/// <summary>
	/// ShowAdDialog sets NO_VIEW, FIRST_VIEW or SUBSEQUENT_VIEW. OnV4VCResult sets REWARD, and
	/// GrantReward sets NO_VIEW again.
	/// </summary>
	public enum DialogStage
	{
		W2E_DIALOG_NO_VIEW,
		W2E_DIALOG_FIRST_VIEW,
		W2E_DIALOG_SUBSEQUENT_VIEW,
		W2E_DIALOG_REWARD
	}

	public enum Zone
	{
		MAGNUS_HOUSE,
		OOC_DIALOG,
		RIVER_MAID,
		NUM_ZONES
	}

	private DialogStage dialogStage = DialogStage.W2E_DIALOG_NO_VIEW;

	public void Awake()
	{
		// Registers for user blob saving, whose data comes from GetBlobDataToSave and goes back
		// through RestoreFromBlobData.
		SVSingletonBehaviour<SVGameManager>.Instance.RegisterComponentForUserBlob(this);
	}

	void Start()
	{
		// Initialize AdColony
		string app_version = AD_APP_VERSION;
		// A store tag chosen by device manufacturer is appended to the version string passed to
		// Configure.
		if (WellezoConstants.Manufacturer == WellezoConstants.Amazon)
		{
			app_version += ",store:amazon";
		}
		else
		{
			app_version += ",store:google";
		}

		// Register callbacks
		AdColony.OnVideoStarted = OnVideoStarted;
		AdColony.OnVideoFinished = OnVideoFinished;
		AdColony.OnV4VCResult = OnV4VCResult;
		AdColony.OnAdAvailabilityChange = OnAdAvailabilityChange;

		// Override zone IDs with settings and/or zruntime values
		string non_payer_zone_ids = string.Empty;
		string payer_zone_ids = string.Empty;

		ProtoSetting setting = SVProtoDatabase.GetSetting("AdColonyAndroidNonPayerZoneIDs");
		if (setting != null)
		{
			non_payer_zone_ids = (string)setting;
		}
		// The runtime value wins over the setting, and the setting wins over the empty default.
		non_payer_zone_ids = SVZRuntime.Values.GetOrDefault("AdColonyAndroidNonPayerZoneIDs", non_payer_zone_ids);

		setting = SVProtoDatabase.GetSetting("AdColonyAndroidPayerZoneIDs");
		if (setting != null)
		{
			payer_zone_ids = (string)setting;
		}
		payer_zone_ids = SVZRuntime.Values.GetOrDefault("AdColonyAndroidPayerZoneIDs", payer_zone_ids);

		// Entries are applied only when the count equals the array length of 2. For example, "a,b"
		// replaces both entries, "a," replaces only index 0, and "a,b,c" or an empty string (which
		// splits to one element) keeps the defaults.
		string[] non_payer_zone_ids_array = non_payer_zone_ids.Split(',');
		string[] payer_zone_ids_array = payer_zone_ids.Split(',');

		int count = 0;
		if (non_payer_zone_ids_array.Length == AD_NONPAYER_ZONE_IDS.Length)
		{
			foreach (string zone_id in non_payer_zone_ids_array)
			{
				if (!string.IsNullOrEmpty(zone_id))
				{
					AD_NONPAYER_ZONE_IDS[count] = zone_id;
				}
				count++;
			}
		}

		count = 0;
		if (payer_zone_ids_array.Length == AD_PAYER_ZONE_IDS.Length)
		{
			foreach (string zone_id in payer_zone_ids_array)
			{
				if (!string.IsNullOrEmpty(zone_id))
				{
					AD_PAYER_ZONE_IDS[count] = zone_id;
				}
				count++;
			}
		}

		// Configure
		string[] zone_ids = new string[AD_NONPAYER_ZONE_IDS.Length + AD_PAYER_ZONE_IDS.Length];

		count = 0;
		foreach (string zone_id in AD_NONPAYER_ZONE_IDS)
		{
			zone_ids[count] = zone_id;
			count++;
		}
		foreach (string zone_id in AD_PAYER_ZONE_IDS)
		{
			zone_ids[count] = zone_id;
			count++;
		}

		log.Trace("AdColony Zone IDs:");
		foreach (string zone_id in zone_ids)
		{
			log.Trace(" - " + zone_id);
		}

		AdColony.Configure(app_version, AD_APP_ID, zone_ids);
	}

	void OnDestroy()
	{
		// Unregister callbacks
		AdColony.OnVideoStarted -= OnVideoStarted;
		AdColony.OnVideoFinished -= OnVideoFinished;
		AdColony.OnV4VCResult -= OnV4VCResult;
		AdColony.OnAdAvailabilityChange -= OnAdAvailabilityChange;
	}

	public bool IsEnabled()
	{
		// We dont want to show watch to earn until they complete the FTUE
		bool result = true;

		// If the variant is 0 or less, result becomes false, and the next line's false == false
		// leaves it false. If the variant is above 0, result becomes IsFTUEComplete(). The net
		// result is variant on and FTUE complete.
		result &= ExperimentManager.GetExperimentVariant(WatchToEarnEnabledExperimentName) > 0; // 1 == Show w2e button
		result &= FTUEManager.IsFTUEComplete() == result;

		return result;
	}

	public bool IsOOCEnabled()
	{
		bool result = IsEnabled();
		result &= ExperimentManager.GetExperimentVariant(WatchToEarnOOCExperimentName) > 0; // 1 == Show w2e in OOC dialog
		// The out-of-currency offer additionally requires a non-payer.
		result &= IsNonPayer();
		return result;
	}

	public bool IsLTEnabled()
	{
		bool result = IsEnabled();
		result &= ExperimentManager.GetExperimentVariant(WatchToEarnLTExperimentName) > 0; // 1 == Use LootTables for remaining views
		return result;
	}

	public bool IsNonPayer()
	{
		// The default is 45 days. A setting overrides it and a runtime value overrides the
		// setting, and all of these are re-read on every call.
		int payerDays = 45;

		ProtoSetting setting = SVProtoDatabase.GetSetting("WatchToEarnPayerDays");
		if (setting != null)
		{
			payerDays = (int)setting;
		}
		payerDays = SVZRuntime.Values.GetOrDefault("WatchToEarnPayerDays", payerDays);
		log.Trace("AdColony Payer Days: " + payerDays);

		bool isNonPayer = !SVSingletonBehaviour<PlayerPurchaseTracker>.Instance.IsActivePayer(payerDays);

		return isNonPayer;
	}

	private string GetZoneID(int zone)
	{
		// Payer status is evaluated on every call, so the same zone index can map to a different
		// ID when the player's status changes.
		if (IsNonPayer())
			return AD_NONPAYER_ZONE_IDS[zone];
		else
			return AD_PAYER_ZONE_IDS[zone];
	}

	public WatchToEarnDialog ShowAdDialog(int zone = (int)Zone.MAGNUS_HOUSE)
	{
		log.Trace("ShowAdDialog start");

		// On any offer, reset so we always exit the dialog. 
		if (zone != -1)
		{
			currentZone = zone;
			forceNoMoreAds = false;
		}
		else
		{
			zone = currentZone;
		}

		SVDialog basedialog = null;
		// When a cached dialog is reused, basedialog stays null, so the close delegate is set once
		// for each opened dialog.
		if (watchToEarnDialog == null)
		{
			GameObject dialog = SVUIManager.Instance.OpenDialogByName(WatchToEarnDialogPrefab, false);
			if (dialog != null)
			{
				basedialog = dialog.GetComponent<SVDialog>();
				watchToEarnDialog = dialog.GetComponent<WatchToEarnDialog>();
			}
		}

		if (watchToEarnDialog != null)
		{
			// View counts are tracked for these two zones only.
			if (zone == (int)Zone.MAGNUS_HOUSE)
			{
				SVSingletonBehaviour<StatManager>.Instance.TrackCount(
					"game_actions",
					"heroes",
					"magnus",
					"view_dialog",
					1);
			}
			else if (zone == (int)Zone.OOC_DIALOG)
			{
				SVSingletonBehaviour<StatManager>.Instance.TrackCount(
					"hud_clicks",
					"out_of_currency",
					"click_dialog",
					"w2e",
					1);
			}

			// Determine available W2E rewards
			string loottable_first = LootTable_First[zone];

			// A table counts as configured if the manager returns it or its technique is not
			// Default.
			bool forced_first_view = SVSingletonBehaviour<LootTableManager>.Instance.GetTable(loottable_first) != null;
			forced_first_view |= SVSingletonBehaviour<LootTableManager>.Instance.GetTechnique(loottable_first) != LootTableTechnique.Default;

			string loottable_subsequent = LootTable_Subsequent[zone];
			bool forced_subsequent_view = SVSingletonBehaviour<LootTableManager>.Instance.GetTable(loottable_subsequent) != null;
			forced_subsequent_view |= SVSingletonBehaviour<LootTableManager>.Instance.GetTechnique(loottable_subsequent) != LootTableTechnique.Default;

			// The reward stage is checked first, so a pending reward is shown even if ad
			// availability has changed.
			if (dialogStage == DialogStage.W2E_DIALOG_REWARD)
			{
				// Use previous lootTable, don't roll a new one until the player accepts the reward.
				rewards = lootTable == string.Empty ? FallbackRewards : SVSingletonBehaviour<LootTableManager>.Instance.PeekDoobers(lootTable, null);
			}
			else if (!IsAdAvailable(zone))
			{
				// Nothing available to view.
				dialogStage = DialogStage.W2E_DIALOG_NO_VIEW;
			}
			else if (forced_subsequent_view && IsLTEnabled() && ((SVTime.CurrentUnix()) < (timestamp[currentZone] + waitTime)))
			{
				// Player has seen first view, but hasn't waited long enough since their last view.
				dialogStage = DialogStage.W2E_DIALOG_SUBSEQUENT_VIEW;
				lootTable = LootTable_Subsequent[zone];
				rewards = SVSingletonBehaviour<LootTableManager>.Instance.GetPotentialRewards(lootTable, null);
			}
			else if (forced_first_view)
			{
               
				// Player hasn't seen the first view, and has a lootTable specified.
				dialogStage = DialogStage.W2E_DIALOG_FIRST_VIEW;
				lootTable = LootTable_First[zone];
				rewards = SVSingletonBehaviour<LootTableManager>.Instance.GetPotentialRewards(lootTable, null);
			}
			else
			{

				// Player hasn't seen the first view and there isn't one specified.
				dialogStage = DialogStage.W2E_DIALOG_FIRST_VIEW;
				// Fallback when no first-view table exists: show 2 crowns, which GrantReward gives.
				lootTable = string.Empty;
				rewards = FallbackRewards;
			}

			log.Trace("DialogStage:" + dialogStage);
			// The NO_VIEW stage does not recompute rewards, so nothing is logged for it.
			if (dialogStage != DialogStage.W2E_DIALOG_NO_VIEW)
			{
				log.Trace("LootTable:" + lootTable);
				log.Trace("Rewards:");
				foreach (KeyValuePair<string, int> reward in rewards)
				{
					log.Trace(" -" + reward.Value + "x" + reward.Key);
				}
			}

			watchToEarnDialog.Setup(dialogStage, lootTable, rewards);
		}

		if (basedialog != null)
		{
			// Clears watchToEarnDialog when this dialog closes.
			basedialog.CloseDelegate = DialogClosed;
		}

		return watchToEarnDialog;
	}

	public WatchToEarnDialog ShowAdDialog(Zone zone)
	{
		return ShowAdDialog((int)zone);
	}

	public void DialogClosed()
	{
		watchToEarnDialog = null;
	}

	public void ShowAd(int zone = (int)Zone.MAGNUS_HOUSE)
	{
		AdColony.ShowVideoAd(GetZoneID(zone));
	}

	public void ShowAd(Zone zone)
	{
		ShowAd((int)zone);
	}

	public void ShowV4VC(int zone = (int)Zone.MAGNUS_HOUSE)
	{
		AdColony.ShowV4VC(false, GetZoneID(zone));
	}

	public void ShowV4VC(Zone zone)
	{
		ShowV4VC((int)zone);
	}

	public void OfferV4VC(int zone = (int)Zone.MAGNUS_HOUSE)
	{
		AdColony.OfferV4VC(false, GetZoneID(zone));
	}

	public void OfferV4VC(Zone zone)
	{
		OfferV4VC((int)zone);
	}

	private void DisplayDebugDialog(System.Action callback = null, System.Action cancelCallback = null)
	{
		if (callback != null)
		{
			callback();
		}
	}

	public void ResetTimestamp(Zone zone)
	{
		// Zero ends the window, so the zone's next offer skips the subsequent view and takes the
		// first view, unless a reward is pending or no ad is available.
		timestamp[(int)zone] = 0;
	}

	public bool IsAdAvailable(int zone = (int)Zone.MAGNUS_HOUSE)
	{
		// Availability is checked for the zone ID that matches the player's current payer status.
		return AdColony.IsV4VCAvailable(GetZoneID(zone));
	}

	public bool IsAdAvailable(Zone zone)
	{
		return IsAdAvailable((int)zone);
	}

	public void GrantReward()
	{
		// Roll a new reward.
		rewards = lootTable == string.Empty ? FallbackRewards : SVSingletonBehaviour<LootTableManager>.Instance.RollDoobers(lootTable, null);

		foreach (KeyValuePair<string, int> reward in rewards)
		{
			// Economy inflow is tracked only for crowns and "pearl_" items, while every reward is
			// counted and credited.
			if (reward.Key == "crown" || reward.Key.StartsWith("pearl_"))
			{
				SVSingletonBehaviour<StatManager>.Instance.TrackEconomy(
					reward.Value,
					reward.Key,
					"inflow",
					"w2e",
					null,
					null,
					null
				);
			}
			SVSingletonBehaviour<StatManager>.Instance.TrackCount(
				"game_actions",
				"w2e",
				"earn",
				lootTable,
				reward.Key,
				reward.Value);
			SVSingletonBehaviour<SVInventoryManager>.Instance.Credit(reward.Key, reward.Value, "watch_to_earn//" + reward.Key);
		}
		// The stage is reset before re-showing, so ShowAdDialog skips the reward branch and
		// re-evaluates whether another view can be offered.
		dialogStage = DialogStage.W2E_DIALOG_NO_VIEW;
		ShowAdDialog(-1);
	}

	// Delegate Callback: AdColony
	private void OnVideoStarted()
	{
		log.Trace("Ad playing.");
	}

	// Delegate Callback: AdColony
	private void OnVideoFinished(bool ad_shown)
	{
		log.Trace("Ad finished.");
	}

	// Delegate Callback: AdColony
	private void OnV4VCResult(bool success, string name, int amount)
	{
		// A failed result leaves the stage and timestamp unchanged.
		if (success)
		{
			// Only a first view starts the window, so subsequent views do not extend it.
			if (dialogStage == DialogStage.W2E_DIALOG_FIRST_VIEW)
			{
				timestamp[currentZone] = SVTime.CurrentUnix();
			}
			// The REWARD stage makes ShowAdDialog(-1) preview the pending reward from the same
			// table without rolling.
			dialogStage = DialogStage.W2E_DIALOG_REWARD;
			log.Trace("Awarded: " + amount + " " + name);
			ShowAdDialog(-1);
		}
	}

	// Delegate Callback: AdColony
	private void OnAdAvailabilityChange(bool available, string zone_id)
	{
		if (available)
		{
			log.Trace("Available: " + zone_id);
		}
	}

	/// <summary>
	/// Each zone's timestamp is saved, so every zone's cooldown survives a restart.
	/// </summary>
	public Dictionary<string, object> GetBlobDataToSave()
	{
		var blobData = new Dictionary<string, object>();
		// The fixed keys t0 to t2 cover the three zones.
		blobData["t0"] = timestamp[0];
		blobData["t1"] = timestamp[1];
		blobData["t2"] = timestamp[2];
		// The stage and table are saved, so a pending reward is shown again after a restart.
		// currentZone is saved so that ShowAdDialog(-1) targets the same zone.
		blobData["s"] = (int)dialogStage;
		blobData["lt"] = lootTable;
		blobData["cz"] = currentZone;
		return blobData;
	}

	public void RestoreFromBlobData(Dictionary<string, object> blobData)
	{
		// Each read defaults to the current value, so a missing key keeps the in-memory value; for
		// example, a blob without "cz" leaves currentZone at -1 on a fresh start.
		timestamp[0] = blobData.GetOrDefault("t0", timestamp[0]);
		timestamp[1] = blobData.GetOrDefault("t1", timestamp[1]);
		timestamp[2] = blobData.GetOrDefault("t2", timestamp[2]);
		// The stage is stored as an int and cast back here.
		dialogStage = (DialogStage)blobData.GetOrDefault("s", (int)dialogStage);
		lootTable = blobData.GetOrDefault("lt", lootTable);
		currentZone = blobData.GetOrDefault("cz", currentZone);
	}
}
