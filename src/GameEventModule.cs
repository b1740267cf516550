/*
 * Wraps one module of a timed game event: a ProtoGameEventModule record plus the GameEvent that
 * owns it. It exposes the record's fields and stores per-module progress as integer inventory
 * flags named after the module id. A module runs StartModule and later completes or ends.
 * Completion goes through the static OnModuleCompleted event, which every instance hears once
 * Start has subscribed it, so ModuleCompleted filters on the sender. Time windows are not stored;
 * they are derived from the event start and the lengths of the modules listed before this one. The
 * static helpers work on raw proto data and need no instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using ZLogger;
using MaryTunnel;

using Discovery;

public class GameEventModule
{
    /// <summary>
    /// The three module events are static, so one subscription hears every module of every event;
    /// handlers get the event and the module to tell them apart.
    /// </summary>
    public delegate void ModuleStartedHandler(GameEvent ev, GameEventModule module);
    public static event ModuleStartedHandler OnModuleStarted;

    public delegate void ModuleEndedHandler(GameEvent ev, GameEventModule module);
    public static event ModuleEndedHandler OnModuleEnded;

    public delegate void ModuleCompletedHandler(GameEvent ev, GameEventModule module);
    public static event ModuleCompletedHandler OnModuleCompleted;

    static readonly ZLogger.Logger log = new ZLogger.Logger(typeof(GameEventModule));

    protected ProtoGameEventModule _moduleData;
    protected GameEvent _gameEvent;
    public GameEventModule(GameEvent ev, ProtoGameEventModule module)
    {
        _moduleData = module;
        _gameEvent = ev;
    }

    public void RaiseModuleStarted(GameEvent ev, GameEventModule module)
    {
        if (OnModuleStarted != null)
        {
            OnModuleStarted(ev, module);
        }
    }

    public void RaiseModuleEnded(GameEvent ev, GameEventModule module)
    {
        if (OnModuleEnded != null)
        {
            OnModuleEnded(ev, module);
        }
    }

    public void RaiseModuleCompleted(GameEvent ev, GameEventModule module)
    {
        if (OnModuleCompleted != null)
        {
            OnModuleCompleted(ev, module);
        }
    }

    public string Name { get { return _moduleData.moduleId; } }
    public int    Length { get { return _moduleData.lengthInSeconds; } }

    public string HudPrefab { get { return _moduleData.hudPrefab; } }

    public string IntroDialog { get { return _moduleData.introDialog; } }
    public string IntroDialogImage { get { return _moduleData.introDialogStoryPanelImage; } }
	
	public string EndingDialog { get { return _moduleData.endingDialog; } }
    public string EndingDialogImage { get { return _moduleData.endingDialogStoryPanelImage; } }

	public string ModuleIcon { get { return _moduleData.moduleIcon; } }

    public ProtoGameEventReward[] Rewards { get { return _moduleData.rewards; } }

    /// <summary>
    /// Returns the early unlock item and amount as one pair; when no item id is set it returns the
    /// default pair, with a null key and amount 0.
    /// </summary>
    public KeyValuePair<string, int> EarlyUnlockCost {
        get {
            if (!String.IsNullOrEmpty(this._moduleData.earlyUnlockItem)) {
                return new KeyValuePair<string, int>(this._moduleData.earlyUnlockItem, this._moduleData.earlyUnlockAmount);
            } else {
                return new KeyValuePair<string, int>();
            }
        }
    }

    public bool ShowStoryPanelWhenCompleted { get { return _moduleData.ShowStoryPanelWhenCompleted; } }

    /// <summary>
    /// Subscribes to the shared completion event; OnDestroy must undo it, since a static event
    /// keeps the handler alive otherwise.
    /// </summary>
    public virtual void Start()
    {
        OnModuleCompleted += ModuleCompleted;
    }

    public virtual void OnDestroy()
    {
        OnModuleCompleted -= ModuleCompleted;
    }

    /// <summary>
    /// The intro dialog is queued first, then the _started flag is set, listeners are told and
    /// progress is saved, so the saved data already holds the flag.
    /// </summary>
    public void StartModule()
    {
        ShowIntroDialog();
        SetStarted();
		RaiseModuleStarted(_gameEvent, this);
        SVGameManager.SaveGameProgress();
    }

    /// <summary>
    /// With queued true the dialog goes through DialogManager and is set up in its callback;
    /// otherwise the asset is loaded and opened at once, and a missing asset ends the call
    /// silently. Nothing happens when no intro dialog is configured, and Setup runs only if the
    /// dialog carries an EventModuleIntroDialog.
    /// </summary>
    public void ShowIntroDialog(bool queued = true)
    {
        if (!String.IsNullOrEmpty(this._moduleData.introDialog))
        {
            if (queued)
            {
                SVSingletonBehaviour<DialogManager>.Instance.QueueDialogByName(this._moduleData.introDialog, delegate (SVDialog dialog)
                {
                    var introDialog = dialog.GetComponent<EventModuleIntroDialog>();
                    if (introDialog != null)
                    {
                        introDialog.Setup(_gameEvent, this);
                    }
                });
            }
            else
            {
                var dialog = SVAssetManager.Load<SVDialog>(this._moduleData.introDialog);
                if (dialog == null)
                {
                    return;
                }
                GameObject dialogObj = SVUIManager.Instance.OpenDialog(dialog);
                var introDialog = dialogObj.GetComponent<EventModuleIntroDialog>();
                if (introDialog != null)
                {
                    introDialog.Setup(_gameEvent, this);
                }
            }
        }
    }
	
	/// <summary>
	/// Runs for every module's completion because the event is static, so anything not raised by
	/// this instance is ignored.
	/// </summary>
	public void ModuleCompleted(GameEvent ev, GameEventModule module)
	{
		if (module != this)
		{
			return;
		}

        // The ending dialog shows here only for modules flagged to show it on completion;
        // EndModule shows it in the other case, so a module gets it through just one of the two
        // paths.
        if (ShowStoryPanelWhenCompleted && !String.IsNullOrEmpty(EndingDialog))
        {
            ShowEndingDialog();
        }

        // Sets <moduleId>_completed and forces an immediate save and sync rather than the ordinary
        // progress save.
        GameInventoryManager.Instance.SetFlag(module.Name + "_completed", 1);
        SVSingletonBehaviour<SVGameManager>.Instance.ImmediatelySaveUserBlobAndStartSync();
	}

    public void RestoreModule()
    {
    }

    public void EndModule()
    {
        // Skips the ending dialog for modules never started, and for modules that show it on
        // completion instead.
        if (IsAlreadyStarted() && !String.IsNullOrEmpty(this._moduleData.endingDialog) && !ShowStoryPanelWhenCompleted)
        {
            ShowEndingDialog();
        }

        SetEnded();
		RaiseModuleEnded(_gameEvent, this);
        SVGameManager.SaveGameProgress();
    }

    public void ShowEndingDialog(bool queued = true)
    {
        if (!String.IsNullOrEmpty(this._moduleData.endingDialog))
        {
            if (queued)
            {
                SVSingletonBehaviour<DialogManager>.Instance.QueueDialogByName(this._moduleData.endingDialog, delegate (SVDialog dialog)
                {
                    var endingDialog = dialog.GetComponent<EventModuleEndingDialog>();
                    if (endingDialog != null)
                    {
                        endingDialog.Setup(_gameEvent, this);
                    }
                });
            }
            else
            {
                var dialog = SVAssetManager.Load<SVDialog>(this._moduleData.endingDialog);
                if (dialog == null)
                {
                    return;
                }
                GameObject dialogObj = SVUIManager.Instance.OpenDialog(dialog);
                var endingDialog = dialogObj.GetComponent<EventModuleEndingDialog>();
                if (endingDialog != null)
                {
                    endingDialog.Setup(_gameEvent, this);
                }
            }
        }
    }

    /// <summary>
    /// True once SVTime.OverriddenCurrentUnix reaches the end timestamp from GetEndTimestamp;
    /// equality counts as past.
    /// </summary>
    public bool IsPastTimestamp()
    {
        return SVTime.OverriddenCurrentUnix() >= GetEndTimestamp();
    }

    /// <summary>
    /// Progress state lives in flags keyed &lt;moduleId&gt;_started, _ended, _unlocked and
    /// _rewarded; any value above 0 reads as set, and the setters write 1.
    /// </summary>
    public bool IsAlreadyStarted()
    {
        string flag = this.Name + "_started";
        return (GameInventoryManager.Instance.GetFlag(flag) > 0);
    }

    public void SetStarted()
    {
        string flag = this.Name + "_started";
        GameInventoryManager.Instance.SetFlag(flag, 1);
    }

    public bool IsAlreadyEnded()
    {
        string flag = this.Name + "_ended";
        return (GameInventoryManager.Instance.GetFlag(flag) > 0);
    }

    public void SetEnded()
    {
        string flag = this.Name + "_ended";
        GameInventoryManager.Instance.SetFlag(flag, 1);
    }

    public bool IsEarlyUnlocked()
    {
        string flag = this.Name + "_unlocked";
        return (GameInventoryManager.Instance.GetFlag(flag) > 0);
    }

    /// <summary>
    /// Deducts the EarlyUnlockCost pair from GameInventoryManager.Currency under the source tag
    /// buythrough_resources/&lt;event name&gt;/&lt;module name&gt;/early_unlock, then sets the
    /// _unlocked flag and saves.
    /// </summary>
    public void PerformEarlyUnlock()
    {
        string hardCurrency = (string)SVProtoDatabase.GetSetting("HardCostCurrency");

        int realCurrencyLost = 0;
        Dictionary<string, int> gainsDictionary = null;
        GameInventoryManager.Instance.DeductRequirements(new[] { EarlyUnlockCost }, GameInventoryManager.Currency, string.Concat("buythrough_resources/", _gameEvent.EventName, "/", Name, "/early_unlock"), ref realCurrencyLost, gainsDictionary);
        // DeductRequirements reports through the ref argument how much was lost; only a positive
        // amount is tracked as an outflow of the currency named by the HardCostCurrency setting.
        if (realCurrencyLost > 0)
        {
            SVSingletonBehaviour<StatManager>.Instance.TrackEconomy(-realCurrencyLost, hardCurrency, "outflow", _gameEvent.EventName, "early_unlock", Name);
        }
        string flag = this.Name + "_unlocked";
        GameInventoryManager.Instance.SetFlag(flag, 1);
        SVGameManager.SaveGameProgress();
    }

    public bool IsRewarded()
    {
        string flag = this.Name + "_rewarded";
        return (GameInventoryManager.Instance.GetFlag(flag) > 0);
    }

    /// <summary>
    /// Unlike SetStarted, this forces an immediate save and sync so the rewarded flag is stored
    /// right after rewards are granted.
    /// </summary>
    public void SetRewarded()
    {
        string flag = this.Name + "_rewarded";
        GameInventoryManager.Instance.SetFlag(flag, 1);

        SVSingletonBehaviour<SVGameManager>.Instance.ImmediatelySaveUserBlobAndStartSync();
    }

    /// <summary>
    /// Compares names against the owning event's module list and returns the first match's
    /// position, or -1 when absent.
    /// </summary>
    public int GetModuleIndex()
    {
        int moduleIndex = -1;
        for (int j = 0; j < _gameEvent.Modules.Count; j++)
        {
            if (_gameEvent.Modules[j].Name == Name)
            {
                moduleIndex = j;
                break;
            }
        }
        return moduleIndex;
    }

    public GameObject GetCardPrefab()
    {
        if (String.IsNullOrEmpty(this._moduleData.moduleCardPrefab))
        {
            return null;
        }
        var prefab = SVAssetManager.Load<GameObject>(_moduleData.moduleCardPrefab);
        return prefab;
    }

    /// <summary>
    /// Passes only the first entry of Rewards to GameEventManager, then marks the module rewarded;
    /// with Rewards null neither happens.
    /// </summary>
    public virtual void GiveRewards()
    {
        if (Rewards != null)
        {
            SVSingletonBehaviour<GameEventManager>.Instance.GiveRewards(Rewards[0], this._gameEvent.EventName, Name, null);
            SetRewarded();
        }
    }

    public long GetStartTimestamp()
    {
        return GetStartTimestamp(this._gameEvent.EventData, this._moduleData);
    }

    public long GetEndTimestamp()
    {
        return GetEndTimestamp(this._gameEvent.EventData, this._moduleData);
    }

    /// <summary>
    /// Pairs icons with tips by position after splitting both on ';'; the shorter list sets the
    /// count, so icons a;b;c with tips x;y give two pairs and c is dropped.
    /// </summary>
    public List<KeyValuePair<string,string>> GetGuideTips()
    {
        List<KeyValuePair<string, string>> tipsList = new List<KeyValuePair<string, string>>(0);
        string[] tipsIcons = this._moduleData.guideTipIcons.Split(new char[] { ';' });
        string[] tipsText = this._moduleData.guideTips.Split(new char[] { ';' });

        int length = Math.Min(tipsIcons.Length, tipsText.Length);
        for (int j = 0; j < length; j++)
        {
            tipsList.Add(new KeyValuePair<string, string>(tipsIcons[j], tipsText[j]));
        }

        return tipsList;
    }

    public bool MeetsRequirements()
    {
        return _moduleData.requirementsExpression.EvaluateOrDefault(true);
    }

	/// <summary>
	/// DLCBundleAndVersion holds "bundle,version"; an empty value needs no bundle and returns true,
	/// fewer than two parts logs an error and returns false, and parts past the second are ignored.
	/// </summary>
	public bool IsRequiredBundleAvailable()
	{
		if (string.IsNullOrEmpty(_moduleData.DLCBundleAndVersion))
		{
			return true;
		}

		string[] data = _moduleData.DLCBundleAndVersion.Split(',');

		if (data.Length < 2)
		{
			log.Error("Incorrect number of args for DLCBundleAndVersion for module " + _moduleData.moduleId);
			return false;
		}

		string bundleName = data[0];
		string bundleVersion = data[1];

		return SVAssetManager.IsAssetBundleLoaded(bundleName, bundleVersion);
	}

    // static helper methods
    public static ModuleStatus GetStatus(ProtoGameEvent ev, ProtoGameEventModule module)
    {
        // Checks run in a fixed order: before the start time it is not started; full progress
        // counts as complete even past the end; past the end, a true expiration expression means
        // expired and otherwise ended; anything else is active.
        long endTimestamp = GetEndTimestamp(ev, module);
        long now = SVTime.OverriddenCurrentUnix();
        if (now < GetStartTimestamp(ev, module))
        {
            return ModuleStatus.STATUS_NOT_STARTED;
        }
        // Progress must be exactly 1.0; a quest module reaches this only when every quest has been
        // completed, since a finished but uncollected quest adds 0.95.
        if (GetProgress(module) == 1.0f)
        {
            return ModuleStatus.STATUS_COMPLETE;
        }
        if ((module.expirationExpression.EvaluateOrDefault(false)) && now >= endTimestamp)
        {
            return ModuleStatus.STATUS_EXPIRED;
        }
        if (now >= endTimestamp)
        {
            return ModuleStatus.STATUS_ENDED;
        }
        if (now < endTimestamp)
        {
            return ModuleStatus.STATUS_ACTIVE;
        }
        return ModuleStatus.STATUS_INVALID;
    }

    /// <summary>
    /// Dispatches on the proto's runtime type to the quest or collection helper; any other module
    /// type reports 0.
    /// </summary>
    public static float GetProgress(ProtoGameEventModule module)
    {
        if (module is ProtoGameEventQuestModule)
        {
            return GameEventQuestModule.GetQuestProgress(module);
        }
        if (module is ProtoGameEventCollectionModule)
        {
            return GameEventCollectionModule.GetStaticProgress(module);
        }
        return 0.0f;
    }

    public static ProtoGameEventModule GetModuleData(ProtoGameEvent ev, string moduleId)
    {
        foreach (ProtoGameEventModule m in ev.modules)
        {
            if (m.moduleId == moduleId)
            {
                return m;
            }
        }
        return null;
    }

    /// <summary>
    /// A module starts where the modules listed before it end. With event start 1000 and lengths
    /// 3600, 7200 and 1800, the second module starts at 4600. An id not in the list yields the
    /// start plus every length.
    /// </summary>
    public static long GetStartTimestamp(ProtoGameEvent ev, ProtoGameEventModule module)
    {
        long startTimestamp = ev.startTimestamp;
        for (int j = 0; j < ev.modules.Length; j++)
        {
            if (module.moduleId == ev.modules[j].moduleId)
            {
                break;
            }
            startTimestamp += ev.modules[j].lengthInSeconds;
        }
        return startTimestamp;
    }

    /// <summary>
    /// Adds lengths up to and including this module's own, so the same example ends the second
    /// module at 11800, which is also the third module's start.
    /// </summary>
    public static long GetEndTimestamp(ProtoGameEvent ev, ProtoGameEventModule module)
    {
        long endTimestamp = ev.startTimestamp;
        for (int j = 0; j < ev.modules.Length; j++)
        {
            endTimestamp += ev.modules[j].lengthInSeconds;
            if (module.moduleId == ev.modules[j].moduleId)
            {
                break;
            }
        }
        return endTimestamp;
    }

    /// <summary>
    /// Resets four of this module's flags to 0, leaving _completed alone, then every flag in the
    /// inventory ending in _weekly_challenge_seen, whatever module it belongs to.
    /// </summary>
    public static void DebugClearEventFlags(string moduleId)
    {
        GameInventoryManager gameInventoryManager = GameInventoryManager.Instance;
        gameInventoryManager.SetFlag(moduleId + "_started", 0);
        gameInventoryManager.SetFlag(moduleId + "_ended", 0);
        gameInventoryManager.SetFlag(moduleId + "_unlocked", 0);
        gameInventoryManager.SetFlag(moduleId + "_rewarded", 0);

        // reset weekly challenge flags
        var flagsList = gameInventoryManager.GetInventoryList("flags");
        if (flagsList != null)
        {
            // Matching keys are gathered first and reset in a second pass, so SetFlag is not
            // called while flagsList is being enumerated.
            Dictionary<string, int> weeklyChallengeModules = new Dictionary<string, int>();
            foreach (var flag in flagsList)
            {
                if (flag.Key.EndsWith("_weekly_challenge_seen"))
                {
                    weeklyChallengeModules[flag.Key] = flag.Value;
                }
            }
            foreach (var module in weeklyChallengeModules)
            {
                gameInventoryManager.SetFlag(module.Key, 0);
            }
        }
    }
}
