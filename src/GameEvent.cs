/*
 * Wraps one ProtoGameEvent record and drives its modules over time. The constructor builds and
 * starts one module object per module entry. Start subscribes to the shared static module events,
 * and Update, StartEvent and RestoreActiveEvent re-run UpdateActiveModules and UpdateHud against
 * the current time. Lifecycle state lives in inventory flags named after the event id plus
 * "_started", "_ended", "_rewarded" or "_sold", and each Set method saves progress. When a module
 * ends, the next one starts or the event ends; when one completes, rewards are given once progress
 * reaches 1, and SellEventItems converts leftover event items into currency.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using ProtoBuf;
using Wellezo.Zdk.ZLocalization;
using System.Linq;

public class GameEvent
{
	private const string LOG_GROUP = "GameEvent";
	private static readonly ZLogger.Logger log = new ZLogger.Logger(typeof(GameEvent));
	#region Events
	public delegate void GameEventEndedHandler(GameEvent ev);
	public delegate void GameEventStartedHandler(GameEvent ev);
	public delegate void GameEventCompletedHandler(GameEvent ev);
	public delegate void GameEventRestoredHandler(GameEvent ev);
	
	/// <summary>
	/// Invoked when the game event is first started
	/// </summary>
	/// <remarks>
	/// If the event has already been started, this method is not invoked
	/// </remarks>
	public static event GameEventStartedHandler OnGameEventStarted;

	/// <summary>
	/// Invoked when the game event ends
	/// </summary>
	/// <remarks>
	/// If the event has already ended, this method is not invoked
	/// </remarks>
	public static event GameEventEndedHandler OnGameEventEnded;
	
	/// <summary>
	/// Invoked when the game event is completed
	/// </summary>
	/// <remarks>
	/// If the event has already been completed, this method is not invoked
	/// </remarks>
	public static event GameEventCompletedHandler OnGameEventCompleted;

	/// <summary>
	/// Invoked when the game event is restored, regardless if it has started, ended or completed already
	/// This is useful for enabling the HUD, etc.
	/// </summary>
	public static event GameEventRestoredHandler OnGameEventRestored;
	
	#endregion
	
	#region Properties
	public string EventName
	{
		get
		{
			return _eventData.id;
		}
	}
	
	public ProtoGameEvent EventData
	{
		get
		{
			return _eventData;
		}
	}
	
	public List<GameEventModule> Modules
	{
		get
		{
			return _modules;
		}
	}
	
	public GameEventModule ActiveModule
	{
		get
		{
			return _activeModule;
		}
	}

	public string Hero
	{
		get
		{
			return _eventData.hero;
		}
	}
	
	public ProtoGameEventReward[] Rewards
	{
		get
		{
			return _eventData.rewards;
		}
	}
	
	public long StartTime
	{
		get
		{
			return _eventData.startTimestamp;
		}
	}
	
	/// <summary>
	/// Not stored in the data: it is computed by GetEndTime as the start timestamp plus the summed
	/// module lengths.
	/// </summary>
	public long EndTime
	{
		get
		{
			return GetEndTime(_eventData);
		}
	}

	public string HudPrefab
	{
		get
		{
			return _eventData.hudPrefab;
		}
	}
	
	public string IntroDialog
	{
		get
		{
			return _eventData.introDialog;
		}
	}
	
	public string EndingDialog
	{
		get
		{
			return _eventData.endingDialog;
		}
	}
	
	public bool HideInEventCenter
	{
		get
		{
			return _eventData.hideInEventCenter;
		}
	}
	
	public string ModuleSortMethod
	{
		get
		{
			return _eventData.moduleSortMethod;
		}
	}
	
	public string GuideFormat
	{
		get
		{
			return _eventData.guideFormat;
		}
	}
	
	public string WeeklyChallengeWrapperQuest
	{
		get
		{
			return _eventData.weeklyChallengeWrapperQuest;
		}
	}

	#endregion

	private	ProtoGameEvent						 _eventData;
	/// <summary>
	/// ModuleEnded finds the next module by index into this list, so its order follows ev.modules.
	/// OnDestroy replaces it with an empty list.
	/// </summary>
	private List<GameEventModule>				 _modules;
	/// <summary>
	/// Null until ModuleStarted or UpdateActiveModules assigns a module.
	/// </summary>
	private GameEventModule						 _activeModule;
	/// <summary>
	/// Static, so the count is shared by every GameEvent instance. An open dialog from one event
	/// blocks the intro and ending dialogs of all the others.
	/// </summary>
	private static int							 _dialogsShowing = 0;


	#region Event Handlers
	/// <summary>
	/// The null checks in these raisers avoid a NullReferenceException when no listener is
	/// subscribed.
	/// </summary>
	private void	RaiseEventStarted(GameEvent ev)
	{
		if (OnGameEventStarted != null)
		{
			OnGameEventStarted(ev);
		}
	}
	
	private void	RaiseEventEnded(GameEvent ev)
	{
		if (OnGameEventEnded != null)
		{
			OnGameEventEnded(ev);
		}
	}
	
	private void	RaiseEventCompleted(GameEvent ev)
	{
		if (OnGameEventCompleted != null)
		{
			OnGameEventCompleted(ev);
		}
	}
	
	private void	RaiseEventRestored(GameEvent ev)
	{
		if (OnGameEventRestored != null)
		{
			OnGameEventRestored(ev);
		}
	}
	#endregion // Event Handlers


	/// <summary>
	/// Runs the same teardown as OnDestroy: unsubscribing and destroying the modules.
	/// </summary>
	~GameEvent()
	{
		OnDestroy();
	}

	/// <summary>
	/// Modules are created in data order and started immediately. Entries are skipped when
	/// ev.modules is null, which leaves an empty list.
	/// </summary>
	public GameEvent(ProtoGameEvent ev)
	{
		_eventData = ev;
		_modules = new List<GameEventModule>(0);
		if (ev.modules != null)
		{
			foreach (ProtoGameEventModule moduleData in ev.modules)
			{
				GameEventModule module = CreateModule(moduleData);
				if (module != null)
				{
					_modules.Add(module);
					module.Start();
				}
			}
		}
	}
	
	/// <summary>
	/// A counter, not a flag. Setting true increments it and setting false decrements it, clamped
	/// at zero. For example, two queued dialogs give 2, and one false leaves 1, so it still reads
	/// true.
	/// </summary>
	public bool DialogIsShowing
	{
		get
		{
			return _dialogsShowing > 0;
		}
		set
		{
			if (value)
			{
				_dialogsShowing++;
			}
			else
			{
				_dialogsShowing--;
			}
			
			if (_dialogsShowing < 0)
				_dialogsShowing = 0;
		}
	}
	
	/// <summary>
	/// Each += adds another subscription, so calling this twice makes every handler fire twice.
	/// Pair each call with OnDestroy.
	/// </summary>
	public void	Start()
	{
		GameEventModule.OnModuleStarted += ModuleStarted;
		GameEventModule.OnModuleEnded += ModuleEnded;
		GameEventModule.OnModuleCompleted += ModuleCompleted;
	}
	
	public void OnDestroy()
	{
		GameEventModule.OnModuleStarted -= ModuleStarted;
		GameEventModule.OnModuleEnded -= ModuleEnded;
		GameEventModule.OnModuleCompleted -= ModuleCompleted;
		foreach (GameEventModule module in _modules)
		{
			module.OnDestroy();
		}

		_modules = new List<GameEventModule>(0);
	}
	
	public void Update()
	{
		UpdateActiveModules();
		UpdateHud();
	}
	
	/// <summary>
	/// ShowIntroDialog sets the started flag, raising OnGameEventStarted, before the modules are
	/// evaluated. Progress is saved last.
	/// </summary>
	public void StartEvent()
	{
		ShowIntroDialog();
		UpdateActiveModules();
		UpdateHud();
		UpdateLocalNotifications();
		SVSingletonBehaviour<ItemManager>.Instance.CheckForAndNotifyOfMarketUnlocks ();
		SVGameManager.SaveGameProgress();
	}
	
	/// <summary>
	/// Unlike StartEvent, shows no intro dialog and always raises OnGameEventRestored, whatever the
	/// flags say.
	/// </summary>
	public void RestoreActiveEvent()
	{
		UpdateActiveModules();
		UpdateHud();
		UpdateLocalNotifications();
		RaiseEventRestored (this);
	}
	
	public void EndEvent()
	{
		ShowEndingDialog();
		UpdateHud();
	}
	
	/// <summary>
	/// A case-insensitive substring test for "&lt;eventname&gt;_" anywhere in the id. For event
	/// "Harvest", both "harvest_lamp" and "bigharvest_lamp" match. A null itemId throws.
	/// </summary>
	public bool IsEventItem(string itemId)
	{
		return itemId.ToLower().Contains(this.EventName.ToLower() + "_");
	}

	/// <summary>
	/// Returns the first module whose Name equals moduleId exactly (case-sensitive), or null if
	/// none does.
	/// </summary>
	public GameEventModule GetModule(string moduleId)
	{
		GameEventModule module = null;
		foreach (GameEventModule m in this.Modules)
		{
			if (m.Name == moduleId)
			{
				module = m;
				break;
			}
		}
		return module;
	}
	
	/// <summary>
	/// The difference is cast to int and then floored at zero. For example, EndTime 1000 and now
	/// 400 give 600; any time past the end gives 0.
	/// </summary>
	public int GetRemainingTimeInSeconds()
	{
		long endTime = EndTime;
		return Math.Max(0, (int) (endTime - SVTime.OverriddenCurrentUnix()));
	}
	
	public string GetRemainingTimeAsFormattedString()
	{
		return SVTime.SecondsAsFormattedString(GetRemainingTimeInSeconds(), 3);
	}
	
	/// <summary>
	/// Not clamped, so the result is negative once the active module's end timestamp has passed.
	/// Returns 0 with no active module.
	/// </summary>
	public int GetTimeTillNextModule()
	{
		if (this.ActiveModule == null)
		{
			return 0;
		}
		return (int) (this.ActiveModule.GetEndTimestamp() - SVTime.OverriddenCurrentUnix());
	}
	
	/// <summary>
	/// Each notification id is checked before it is added, so repeated calls do not schedule
	/// duplicates. Existing notifications keep their old times even if EndTime changes.
	/// </summary>
	public void UpdateLocalNotifications()
	{
		int[] alertIntervals = {1, 2, 3, 5}; // in days
		string eventName = _eventData.id; 
		NotificationManager notificationManager = SVSingletonBehaviour<NotificationManager>.Instance;
		
		foreach (int numDaysBeforeNotification in alertIntervals)
		{
			string localNotifEventEnding = eventName + "_alert_" + numDaysBeforeNotification;
			
			if (!notificationManager.HasLocalNotification(NotificationSubtype.Others, localNotifEventEnding))
			{
				
				string expiringText = ZLoc.T2 ("App", eventName+ "_expires", new object[] { "days", numDaysBeforeNotification } );
				// The fire time is EndTime minus whole days in seconds. For example, 2 days before
				// an EndTime of 1,000,000 gives 1,000,000 - 172,800 = 827,200.
				notificationManager.AddLocalNotification(NotificationSubtype.Others, 1, localNotifEventEnding, expiringText, EndTime - (numDaysBeforeNotification * 24 * 60 * 60), NotificationAggregation.None, string.Empty, string.Empty);
			}
		}
		
		string localNotifEventExpired = eventName + "_expired";
		if (!notificationManager.HasLocalNotification(NotificationSubtype.Others, localNotifEventExpired))
		{
			
			string expiredText = ZLoc.T("App", eventName + "_expired");
			notificationManager.AddLocalNotification(NotificationSubtype.Others, 1, localNotifEventExpired, expiredText, EndTime, NotificationAggregation.None, string.Empty, string.Empty);
		}
	}
	
	/// <summary>
	/// Returns the inventory sale value plus the sell prices of matching world objects. With
	/// testOnly, the total is computed without finishing jobs, selling or destroying objects,
	/// though progress is still saved.
	/// </summary>
	public int SellEventItems(string statName, bool testOnly = false)
	{
		// complete and cancel any event crafting jobs
		CraftingManager cm = SVSingletonBehaviour<CraftingManager>.Instance;
		SODictionary<CraftingJob> jobs = cm.Jobs;
		SODictionary<CraftingJob> eventJobs = new SODictionary<CraftingJob>();
		foreach(KeyValuePair<string, CraftingJob> kvp in jobs)
		{
			if (IsEventItem(kvp.Value.RewardName))
			{
				eventJobs.Add(kvp.Key, kvp.Value);
			}
		}

		// Jobs are gathered first and finished in a second pass so the job dictionary is not
		// changed while it is being enumerated.
		// In test mode the jobs are left running.
		foreach(KeyValuePair<string, CraftingJob> kvp in eventJobs)
		{
			if (!testOnly)
				cm.AutoCompleteAndFinish(kvp.Key);
		}

		// get list of event items in inventory for later selling
		Dictionary<string, int> inventoryList				= GameInventoryManager.Instance.GetInventoryList(GameInventoryManager.Currency);
		// Only the matching entries are copied, so SellItems receives just the event items.
		Dictionary<string, int> eventItemsInInventory		= new Dictionary<string, int>();
		foreach(KeyValuePair<string, int> kvp in inventoryList)
		{
			if (IsEventItem(kvp.Key))
			{
				eventItemsInInventory.Add(kvp.Key, kvp.Value);
			}
		}

		// destroy any decorations in the world
		int sellPriceOfDecorations			= 0;
		List<GameObject> entitiesToDelete	= new List<GameObject>(0);
		// Matches are collected first and destroyed after the visit finishes, not during it.
		SVEntitiesManager.Instance.VisitEntities( delegate(string id, HashSet<GameObject> set) {
			GetEntitiesForDeletion(id, set, this.EventName, ref entitiesToDelete);
		});

		foreach(GameObject obj in entitiesToDelete)
		{
			SVDataScript dataScript = obj.GetComponent<SVDataScript>();
			// Objects without an SVDataScript are neither sold nor counted in the total.
			if (dataScript == null)
				continue;
			
			if (!testOnly)
			{
				MultiStageBuilding multiStageBuilding = obj.GetComponent<MultiStageBuilding>();
				// Incomplete multi-stage buildings are finished before the sell notification is
				// raised for them.
				if (multiStageBuilding != null && !multiStageBuilding.Complete)
				{
					multiStageBuilding.FinishConstruction();
				}
				SVEngineNotifications.RaiseEntitySell(dataScript.ProtoInstanceName);
			}

			IProtoMarketItem marketItemData = SVProtoDatabase.GetDataByTypeAndId<IProtoMarketItem>(dataScript.ProtoInstanceName);
			if (marketItemData != null)
			{
				// Prices accumulate per object. For example, two decorations selling for 50 and 30
				// add 80.
				sellPriceOfDecorations += marketItemData.sellPrice;
			}

			if (!testOnly)
			{
				UnityEngine.Object.Destroy(obj);
			}
		}
		
		// sell any event items in the inventory
		DooberBatch batch;
		// The sale is tagged "sell/event/<statName>", and testOnly is passed through so the
		// inventory is not changed in test mode.
		int totalSellAmount = GameInventoryManager.Instance.SellItems(eventItemsInInventory, GameInventoryManager.Currency, "sell/event/" + statName, testOnly, out batch);
		totalSellAmount += sellPriceOfDecorations;
		
		SVGameManager.SaveGameProgress();
		
		return totalSellAmount;
	}
	
	/// <summary>
	/// An object matches when either its proto instance name or its GameObject name passes
	/// IsEventItem. Null entries, including destroyed Unity objects, are skipped.
	/// </summary>
	private void GetEntitiesForDeletion (string id, HashSet<GameObject> set, string eventName, ref List<GameObject> entitiesToDelete) 
	{
		foreach(GameObject obj in set)
		{
			if (obj == null)
				continue;

			SVDataScript dataScript = obj.GetComponent<SVDataScript>();
			if (dataScript == null)
				continue;

			if (IsEventItem (dataScript.ProtoInstanceName) || IsEventItem (obj.name))
			{
				entitiesToDelete.Add(obj);
			}

		}		
	}	
	
	/// <summary>
	/// The mean of the module progress values, read from the proto data by module name; 0 when
	/// there are no modules. For example, modules at 1, 0.5 and 0 give 0.5.
	/// </summary>
	public float GetProgress()
	{
		float sum = 0;
		
		if (this.Modules != null && this.Modules.Count > 0)
		{
			foreach (GameEventModule module in Modules)
			{
				sum += GameEventModule.GetProgress(GameEventModule.GetModuleData(_eventData, module.Name));
			}
			sum /= this.Modules.Count;
		}
		
		return sum;
	}
	
	/// <summary>
	/// Only the first reward entry is granted, after which the rewarded flag is set and saved.
	/// </summary>
	public virtual void GiveRewards()
	{
		if (Rewards != null && Rewards.Length > 0)
		{
			SVSingletonBehaviour<GameEventManager>.Instance.GiveRewards(this.Rewards[0], this.EventName, string.Empty, null);
			SetRewarded();
		}
	}
	
	/// <summary>
	/// Returns false when any event's dialog is open or the event has already started. Otherwise
	/// the started flag is set even when no intro dialog is configured, and the method returns
	/// true.
	/// </summary>
	public virtual bool ShowIntroDialog()
	{
		if (this.DialogIsShowing)
		{
			return false;
		}
		
		if (this.IsAlreadyStarted())
		{
			return false;
		}
		
		this.SetStarted();
		if (!string.IsNullOrEmpty(IntroDialog))
		{
			// The counter is raised here and never lowered in this class.
			DialogIsShowing = true;
			SVSingletonBehaviour<DialogManager>.Instance.QueueDialogByName(IntroDialog, delegate(SVDialog dialog)
			{
				EventIntroDialog introScript = dialog.GetComponent<EventIntroDialog>();
				if (introScript != null)
				{
					introScript.Setup(this);
				}
			});
		}
		return true;
	}

	/// <summary>
	/// An event that never started is marked ended silently. Once ended, the dialog can be shown
	/// again only when endedSellItems is set, and never after the sold flag.
	/// </summary>
	public virtual bool ShowEndingDialog()
	{
		if (this.DialogIsShowing)
			return false;

		if (!this.IsAlreadyStarted())
		{
			this.SetEnded();
			return false;
		}
		if (this.IsAlreadySold()) return false;
		if (this.IsAlreadyEnded() && !_eventData.endedSellItems) return false;

		this.SetEnded();

		if (!string.IsNullOrEmpty(this.EndingDialog))
		{
			DialogIsShowing = true;
			SVSingletonBehaviour<DialogManager>.Instance.QueueDialogByName(EndingDialog, delegate(SVDialog dialog)
			{
				EventEndingDialog endingScript = dialog.GetComponent<EventEndingDialog>();
				if (endingScript != null)
				{
					endingScript.Setup(this, _eventData.endedSellItems);
				}
			});
		}

		return true;

	}
	
	/// <summary>
	/// The module events are static and shared, so each handler ignores modules that belong to
	/// other GameEvent instances.
	/// </summary>
	public void ModuleStarted(GameEvent ev, GameEventModule module)
	{
		if (ev != this)
		{
			return;
		}
		
		this._activeModule = module;
	}
	
	/// <summary>
	/// If the event's overall end time has passed, the event ends and no further module starts.
	/// Otherwise the module after this one's index starts if it meets its requirements, or a
	/// missing-bundle notice is shown instead. After the last module, nothing happens.
	/// </summary>
	public void ModuleEnded(GameEvent ev, GameEventModule module)
	{
		if (ev != this)
		{
			return;
		}
		
		if (this.EndTime < SVTime.OverriddenCurrentUnix())
		{
			EndEvent();
			return;	//Don't bother doing anything else if this event has now ended
		}
		
		int currentModule = module.GetModuleIndex();
		if (currentModule < this.Modules.Count - 1)
		{
			GameEventModule nextModule = this.Modules[currentModule + 1];
			if (nextModule != null)
			{
				if (nextModule.MeetsRequirements())
				{
					if (!nextModule.IsRequiredBundleAvailable())
					{
						SVSingletonBehaviour<GameEventManager>.Instance.ShowDLCBundleMissing();
					}
					else
					{
						nextModule.StartModule();
					}
				}
			}
		}
	}
	
	public void ModuleCompleted(GameEvent ev, GameEventModule module)
	{
		if (ev != this)
		{
			return;
		}
		
		// Progress must equal exactly 1, and the rewarded flag keeps rewards and
		// OnGameEventCompleted to a single occurrence.
		if (!this.IsAlreadyRewarded() && (this.GetProgress() == 1))
		{
			GiveRewards();
			RaiseEventCompleted(ev);
		}
	}
	
	public void SkipToNextModule()
	{
	}
	
	/// <summary>
	/// Walks the modules in order and stops at the first one whose start is still in the future.
	/// For example, with A at [0,100), B at [100,200) and now 150, A is ended once and B becomes
	/// active and started. When windows overlap, the last matching module stays active.
	/// </summary>
	public virtual void UpdateActiveModules()
	{
		if (this.Modules == null || this.Modules.Count == 0)
		{
			log.Error(LOG_GROUP, "No modules found for event " + this._eventData.id);
			return;
		}
		
		long currentTime = SVTime.OverriddenCurrentUnix();
		
		foreach(GameEventModule module in this.Modules)
		{
			//This module has not started yet
			if (currentTime < module.GetStartTimestamp())
			{
				break;
			}
			
			//if we can still beat this module, it's active
			if (currentTime < module.GetEndTimestamp())
			{
				this._activeModule = module;
				if (!module.IsAlreadyStarted())
				{
					module.StartModule();
				}
			}
			else if(!module.IsAlreadyEnded())
			{
				module.EndModule();
			}
		}
	}
	
	/// <summary>
	/// Dispatches on the data's type name; any unrecognised type gets the base GameEventModule.
	/// </summary>
	private GameEventModule CreateModule(ProtoGameEventModule moduleData)
	{
		if (SVClassHelper.IsOfTypeRepresentedByString(moduleData, "ProtoGameEventQuestModule"))
		{
			return new GameEventQuestModule(this, moduleData as ProtoGameEventQuestModule);
		}
		else if (SVClassHelper.IsOfTypeRepresentedByString(moduleData, "ProtoGameEventCollectionModule"))
		{
			return new GameEventCollectionModule(this, moduleData as ProtoGameEventCollectionModule);
		}
		else
			return new GameEventModule(this, moduleData);
	}
	
	/// <summary>
	/// The active module's HUD prefab overrides the event's own. The HUD is hidden once the event
	/// has ended or is expiring, and Setup runs only while it is visible.
	/// </summary>
	public virtual void UpdateHud()
	{
		if (_eventData == null || !_eventData.showHud) return;


		string hudPrefab = this.HudPrefab;
		if (_activeModule != null && !string.IsNullOrEmpty(_activeModule.HudPrefab))
		{
			hudPrefab = _activeModule.HudPrefab;
		}
		if (string.IsNullOrEmpty(hudPrefab)) return;
		
		EventHud hud = SVSingletonBehaviour<GameEventManager>.Instance.LoadHud<EventHud>(this.EventName, hudPrefab);
		if (hud != null)
		{
			bool visible = (!this.IsAlreadyEnded() && !this.IsExpiring());
			hud.SetVisible(visible);
			if (visible)
			{
				hud.Setup(this);
			}
		}
	}
	
	public bool IsAlreadyStarted()
	{
		return IsAlreadyStarted(_eventData.id);
	}
	
	/// <summary>
	/// A flag counts as set when its value is above zero. The static overloads allow checks by
	/// event name without an instance.
	/// </summary>
	public static bool IsAlreadyStarted(string eventName)
	{
		return GameInventoryManager.Instance.GetFlag(eventName + "_started") > 0;
	}
	
	public bool IsAlreadyEnded()
	{
		return IsAlreadyEnded(_eventData.id);
	}
	
	public static bool IsAlreadyEnded(string eventName)
	{
		return GameInventoryManager.Instance.GetFlag(eventName + "_ended") > 0;	
	}
	
	public bool IsAlreadySold()
	{
		return IsAlreadySold(_eventData.id);	
	}
	
	public static bool IsAlreadySold(string eventName)
	{
		return GameInventoryManager.Instance.GetFlag(eventName + "_sold") > 0;	
	}
	
	public bool IsAlreadyRewarded()
	{
		return GameInventoryManager.Instance.GetFlag(_eventData.id + "_rewarded") > 0;
	}
	
	/// <summary>
	/// Idempotent: the flag is written, OnGameEventStarted raised and progress saved only on the
	/// first call.
	/// </summary>
	public void	SetStarted()
	{
		if (this.IsAlreadyStarted()) return;
		GameInventoryManager.Instance.SetFlag(_eventData.id + "_started", 1);
		RaiseEventStarted(this);
		SVGameManager.SaveGameProgress();
	}
	
	public void	SetEnded()
	{
		if (this.IsAlreadyEnded()) 
			return;
		
		GameInventoryManager.Instance.SetFlag(_eventData.id + "_ended", 1);
		RaiseEventEnded(this);
		SVGameManager.SaveGameProgress();
	}
	
	/// <summary>
	/// Not guarded, so each call rewrites the flag and saves again.
	/// </summary>
	public void SetRewarded()
	{
		GameInventoryManager.Instance.SetFlag(_eventData.id + "_rewarded", 1);
		SVGameManager.SaveGameProgress();
	}
	
	public void SetSold()
	{
		SetSold(_eventData.id);
	}
	
	public static void SetSold(string eventName)
	{
		GameInventoryManager.Instance.SetFlag(eventName + "_sold", 1);
		SVGameManager.SaveGameProgress();	
	}
	
	/// <summary>
	/// True in the gap where the time window has closed but SetEnded has not yet run.
	/// </summary>
	public bool IsExpiring()
	{
		return this.IsAlreadyStarted()
			&& !this.IsAlreadyEnded()
				&& !GameEvent.IsInActiveTimeframe(this._eventData);
	}
	
	public bool IsExpired()
	{
		return IsAlreadyEnded () || HasExceededTimeframe (_eventData);
	}

	/* STATICS */	
	public static ProtoGameEvent GetData(string eventName)
	{
		ProtoGameEvent ev = SVProtoDatabase.GetDataByTypeAndId<ProtoGameEvent>(eventName);
		return ev;
	}
	
	/// <summary>
	/// The window is exclusive at both ends. For example, a start of 100 with module lengths 50 and
	/// 50 gives an end of 200, so now = 150 is active and now = 200 is not. A startTimestamp of 0
	/// always counts as active.
	/// </summary>
	public static bool IsInActiveTimeframe(ProtoGameEvent ev)
	{
		long currentTime = SVTime.OverriddenCurrentUnix();
		if (ev.startTimestamp < currentTime && GetEndTime(ev) > currentTime)
		{
			return true;
		}
		if (ev.startTimestamp == 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// True once the computed end is at or before the current time.
	/// </summary>
	public static bool HasExceededTimeframe(ProtoGameEvent ev)
	{
		long currentTime =SVTime.OverriddenCurrentUnix();

		if (GetEndTime(ev) > currentTime )
		{
			return false;
		}		

		return true;
	}

	public static long GetStartTime(ProtoGameEvent ev)
	{
		return ev.startTimestamp;
	}

	/// <summary>
	/// Lengths are summed as int before being added to the start. Unlike the constructor, this
	/// requires ev.modules to be non-null.
	/// </summary>
	public static long GetEndTime (ProtoGameEvent ev)
	{
		int length = 0;
		foreach (ProtoGameEventModule m in ev.modules)
		{
			length += m.lengthInSeconds;
		}
		
		return ev.startTimestamp + length;
	}

	/// <summary>
	/// An unknown event name is logged at trace level and yields 0.
	/// </summary>
	public static long GetStartTime(string eventName)
	{
		ProtoGameEvent ev = GetData(eventName);
		if (ev == null)
		{
			log.Trace("Invalid call to GetEventStartTime: event '" + eventName + "' not found");
			return 0;
		}
		return GetStartTime(ev);
	}
	
	/// <summary>
	/// Returns 0 for an unknown or unscheduled event (start 0). The ProtoGameEvent overload would
	/// instead return the summed module lengths.
	/// </summary>
	public static long GetEndTime(string eventName)
	{
		ProtoGameEvent evData = GetData (eventName);
		if (evData == null)
		{
			Debug.LogError("Invalid call to GetEventEndTime: event '" + eventName + "' not found");
			return 0;
		}
		
		if (evData.startTimestamp == 0)
			return 0;
		
		return GetEndTime(evData);
	}
	
	/// <summary>
	/// An unknown event fails. Otherwise the event's requirements expression decides, with true
	/// passed as its default.
	/// </summary>
	public static bool MeetsEventRequirements(string eventName)
	{
		ProtoGameEvent evData = GameEvent.GetData(eventName);
		if (evData == null) return false;
		return evData.requirementsExpression.EvaluateOrDefault(true);
	}
	
	/// <summary>
	/// Every module must report STATUS_COMPLETE, so an event with an empty module list counts as
	/// complete.
	/// </summary>
	public static bool IsCompleted(string eventName)
	{
		ProtoGameEvent evData = GetData(eventName);
		if (evData == null)
			return false;
		
		bool isComplete = true;
		foreach (ProtoGameEventModule module in evData.modules)
		{
			if (GameEventModule.GetStatus(evData, module) != ModuleStatus.STATUS_COMPLETE)
			{
				isComplete = false;
				break;
			}
		}
		return isComplete;
	}
	
	/// <summary>
	/// Returns null, not an empty list, for no rewards. Each rewardItem counts 1, and fixed
	/// loot-table items are appended, so keys can repeat. For an unknown loot table the error is
	/// logged, but that reward's item is still kept.
	/// </summary>
	public static List<KeyValuePair<string, int>> GetStaticRewards(ProtoGameEventReward[] rewards)
	{
		if (rewards == null || rewards.Length == 0)
		{
			return null;
		}
		List<KeyValuePair<string, int>> result = new List<KeyValuePair<string, int>>(0);
		foreach (ProtoGameEventReward reward in rewards)
		{
			if (reward.rewardItem != null && !string.IsNullOrEmpty(reward.rewardItem))
			{
				result.Add(new KeyValuePair<string, int>(reward.rewardItem, 1));
			}
			if (reward.lootTableId != null && !string.IsNullOrEmpty(reward.lootTableId))
			{
				ProtoLootTable lootTable = SVProtoDatabase.GetDataByTypeAndId<ProtoLootTable>(reward.lootTableId);
				if (lootTable == null)
				{
					log.Error("Invalid loot table for event/module reward: " + reward.lootTableId);
					continue;
				}
				Dictionary<string, int> items = SVSingletonBehaviour<LootTableManager>.Instance.GetFixedLoot(lootTable);
				foreach(KeyValuePair<string, int> kvp in items)
				{
					result.Add(kvp);
				}
			}
		}
		return result;
	}
}
