using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class GameEventManager : SVSingletonBehaviour<GameEventManager>, IUserBlobCallbacks2
{
	private static readonly ZLogger.Logger log = new ZLogger.Logger (typeof(GameEventManager));

	public const string OVERRIDE_TIMESTAMP_EXPERIMENT_NAME = "castlem_override_holiday_timestamps";
	public delegate void GameEventRewardedHandler(string eventId, string moduleId);
	public static event GameEventRewardedHandler GameEventRewarded;

	private const int CHECK_ACTIVE_SECONDS = 5;
	private string _eventDialogPrefabName = "UIPrefabFolder/EventDialog";
	private string _eventDialogNoEventName = "UIPrefabFolder/Event_Locked";
	private string _progressCompletionDialogPrefabName = "UIPrefabFolder/EventCompletionDialog";
	private string _mysteriousIconName = "QuestionMarks-001";

	private List<ProtoGameEvent> gameEvents;
	private SODictionary<GameEvent> activeEvents;
	private List<GameEvent> eventsToRemove;
	private List<GameEvent> eventsToRestore;
	private bool _usingFakeTimestamp = false;

	private EventCenter _eventCenter = null;

	private bool _alreadyShowedMissingDataMessage = false;

	public string EventCenterPrefab {
		get {
			return this._eventDialogPrefabName;
		}
	}

	public string MysteriousIcon {
		get {
			return this._mysteriousIconName;
		}
		set {
			this._mysteriousIconName = value;
		}
	}

	public string RewardDialogPrefab {
		get {
			return this._progressCompletionDialogPrefabName;
		}
	}
	
	public EventCenter EventCenter {
		get {
			return _eventCenter;
		}
		set {
			_eventCenter = value;
		}
	}
	
	public int EventUpdateStatus {
		get;
		private set;
	}

	/// <summary>
	/// Raises the event or module rewarded event
	/// </summary>
	/// <param name="eventId">
	/// The event id of the event that was rewarded<see cref="System.String"/>
	/// </param>
	/// <param name="moduleId">
	/// The module id of the module that was rewarded, or empty string if the event was rewarded as a whole<see cref="System.String"/>
	/// </param>
	public void RaiseEventOrModuleRewarded(string eventId, string moduleId)
	{
		// A null check on the static event is needed because raising an event with no subscribers
		// throws. This manager's handler is one of the subscribers.
		if (GameEventRewarded != null)
		{
			GameEventRewarded(eventId, moduleId);
		}
	}

	/// <summary>
	/// Gets the blob data to save.
	/// </summary>
	/// <returns>
	/// The blob data to save<see cref="Dictionary`2"/>
	/// </returns>
	public Dictionary<string, object> GetBlobDataToSave()
	{
		Dictionary<string, object> eventBlobData = new Dictionary<string, object>(0);

		// Before Start has run, activeEvents is null and the saved blob is empty. In that case any
		// previously saved active list and timestamp override are not written.
		if (this.activeEvents != null)
		{
			List<string> events = this.activeEvents.Keys.ToList();

			eventBlobData["activeEvents"] = events;
			if (this._usingFakeTimestamp)
			{
				// The overridden clock time is saved, not the delta, so a restore can recompute
				// the delta from the real clock at load time.
				eventBlobData["timestampOverride"] = SVTime.OverriddenCurrentUnix();
			}
		}

		return eventBlobData;
	}

	/// <summary>
	/// Restores from blob data.
	/// </summary>
	/// <param name='membersAndValues'>
	/// Members and values<see cref="Dictionary`2"/>
	/// </param>
	public void RestoreFromBlobData(Dictionary<string,object> membersAndValues)
	{
		// This can run before Awake or Start, so the list is created here if needed.
		if (this.eventsToRestore == null)
		{
			this.eventsToRestore = new List<GameEvent>(0);
		}
			
		// clear events, so they don't get restored a second time
		this.eventsToRestore.Clear();
			
		List<string> restoredEvents = WellezoUtil.GetList<string>(membersAndValues, "activeEvents");
				
		if (restoredEvents != null)
		{
			foreach (string restoredEventKey in restoredEvents)
			{
				// Ids whose prototype is missing are skipped and reported once. They are not kept
				// for a later retry.
				ProtoGameEvent data = GameEvent.GetData(Convert.ToString(restoredEventKey));
				if(data == null) {
					ShowDLCBundleMissing();
					continue;
				}
				GameEvent newEvent = new GameEvent(data);

				this.eventsToRestore.Add(newEvent);
			}
		}
		
		int timestampOverride = WellezoUtil.GetOrDefault(
			membersAndValues, 
			"timestampOverride", 
			0
		);
		
		// The saved override only takes effect while the experiment variant is positive. A stored
		// value of 0 means "no override".
		if (ExperimentManager.GetExperimentVariant(
			GameEventManager.OVERRIDE_TIMESTAMP_EXPERIMENT_NAME
		) > 0 && timestampOverride != 0)
		{
			this._usingFakeTimestamp = true;
			DebugFakeTimestamp(Convert.ToInt64(timestampOverride));
		}
		
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	public void Awake()
	{
		this.EventUpdateStatus = 0;
		// Only the prototypes present in the database when Awake runs are ever considered for
		// activation.
		this.gameEvents = SVProtoDatabase.GetSODictionaryByType<ProtoGameEvent>(true).Values.ToList();
		this.eventsToRemove = new List<GameEvent>(0);
		GameEventManager.ProtoExpressionInit();
	}

	// Use this for initialization
	private void Start()
	{
		// start up a coroutine that updates Events every X seconds
		this.activeEvents = this.activeEvents == null ? new SODictionary<GameEvent>() : this.activeEvents;
		SVLevelManager.LevelUp += this.OnLevelUp;
		SVEngineNotifications.GameDidLoad += this.OnGameDidLoad;
		SVEntityChunkManager.LoadAddedEntitiesComplete += this.OnEntitiesLoaded;
		GameEvent.OnGameEventEnded += this.OnEventEnded;
		GameEventRewarded += this.OnGameEventRewarded;
		SVGameManager.Instance.RegisterComponentForUserBlob(this);

		// If entities are still loading, OnEntitiesLoaded starts the polling loop instead, so
		// exactly one of the two paths starts DoUpdate.
		if (SVEntityChunkManager.AllEntitiesLoaded)
		{
			SVEntityChunkManager.LoadAddedEntitiesComplete -= this.OnEntitiesLoaded;
			StartCoroutine(this.DoUpdate());
		}
	}

	protected void OnDestroy()
	{
		SVLevelManager.LevelUp -= this.OnLevelUp;
		SVEngineNotifications.GameDidLoad -= this.OnGameDidLoad;
		SVEntityChunkManager.LoadAddedEntitiesComplete -= this.OnEntitiesLoaded;
		GameEvent.OnGameEventEnded -= this.OnEventEnded;
		GameEventRewarded -= this.OnGameEventRewarded;
		
		// remove all events
		List<GameEvent> events = activeEvents.Values.ToList();
		foreach (GameEvent actvEvent in events)
		{
			this.RemoveActiveEvent(actvEvent);
		}
	}

	/// <summary>
	/// Ons the game did load.
	/// </summary>
	protected void OnGameDidLoad()
	{
		// Only variant 2 takes its override from the runtime value. A missing value, "0" or one
		// that is not a number means no override, so the clock is left as it is.
		if (ExperimentManager.GetExperimentVariant(
				GameEventManager.OVERRIDE_TIMESTAMP_EXPERIMENT_NAME
			) == 2)
		{
			long overrideTimestamp;
			string overrideString = WellezoUtil.GetOrDefault(SVZRuntime.Values, "TimestampOverride", "0");
			if (long.TryParse(overrideString, out overrideTimestamp) && overrideTimestamp != 0)
				DebugFakeTimestamp(overrideTimestamp);
		}
	}

	private void OnEntitiesLoaded()
	{
		// The handler unsubscribes itself so that repeated load notifications cannot start more
		// than one polling coroutine.
		SVEntityChunkManager.LoadAddedEntitiesComplete -= this.OnEntitiesLoaded;

		StartCoroutine(this.DoUpdate());
	}

	private void OnLevelUp(SVLevelManager levelManager, ProtoLevel protoLevel)
	{
		this.UpdateActiveEvents();
	}

	/// <summary>
	/// Callback for when an active event ends
	/// </summary>
	/// <param name="ev">
	/// An event that just ended
	/// </param>
	private void OnEventEnded(GameEvent ev)
	{
		// we shouldn't remove it from the game here, but rather we should check
		// for it to be completely over (could be several days later, etc)  for now
		// just check everything
		if (this.eventsToRemove == null)
		{
			this.eventsToRemove = new List<GameEvent>(0);
		}
		
		// Only events this manager tracks are queued; an event ended for endedSellItems is never
		// in activeEvents.
		if (this.activeEvents.ContainsKey(ev.EventName))
		{
			this.eventsToRemove.Add(ev);
		}
	}

	private void OnGameEventRewarded(string eventId, string moduleId)
	{
		if (activeEvents.ContainsKey(eventId))
		{
			GameEvent evt = this.activeEvents[eventId];

			// An empty or null moduleId means the event as a whole was rewarded.
			if (string.IsNullOrEmpty(moduleId))
			{
				// event has been rewarded, mark it and discontinue all further processing of modules
				evt.SetRewarded();
			}
			else
			{
				GameEventModule module = evt.GetModule(moduleId);

				// If the module id does not match any module, GetModule's result is used as it is.
				module.SetRewarded();
			}
		}
	}

	/// <summary>
	/// ProtoExpressionInit is tagged as table setup and is also called from Awake.
	/// </summary>
	[ProtoExpressionMethodTableSetup]
	private static void ProtoExpressionInit()
	{
		ProtoExpression.RegisterFunction("IsEventActive", "'eventName'", GameEventManager.IsEventActive);
		ProtoExpression.RegisterFunction("GetEventStartTime", "'eventName'", GameEventManager.GetEventStartTime);
		ProtoExpression.RegisterFunction("GetEventEndTime", "'eventName'", GameEventManager.GetEventEndTime);
		ProtoExpression.RegisterFunction("IsEventComplete", "'eventName'", GameEventManager.IsEventComplete);

		ProtoExpression.RegisterFunction("IsModuleActive", "'eventName', 'moduleName'", GameEventManager.IsModuleActive);
		ProtoExpression.RegisterFunction("IsModuleEnded", "'eventName', 'moduleName'", GameEventManager.IsModuleEnded);
		ProtoExpression.RegisterFunction("IsModuleExpired", "'eventName', 'moduleName'", GameEventManager.IsModuleExpired);
		ProtoExpression.RegisterFunction("IsModuleComplete", "'eventName', 'moduleName'", GameEventManager.IsModuleComplete);
		ProtoExpression.RegisterFunction("GetModuleStartTime", "'eventName', 'moduleName'", GameEventManager.GetModuleStartTime);
		ProtoExpression.RegisterFunction("GetModuleEndTime", "'eventName', 'moduleName'", GameEventManager.GetModuleEndTime);
	}

	public static object IsEventActive(object[] args)
	{
		ProtoExpression.CheckArgCount("IsEventActive", args, new[]{"eventName"});
		return GameEventManager.Instance.IsEventActive((string)args[0]);
	}

	public static object GetEventStartTime(object[] args)
	{
		ProtoExpression.CheckArgCount("GetEventStartTime", args, new[]{"eventName"});

		return GameEvent.GetStartTime((string)args[0]);
	}

	public static object GetEventEndTime(object[] args)
	{
		ProtoExpression.CheckArgCount("GetEventEndTime", args, new[]{"eventName"});
		
		return GameEvent.GetEndTime((string)args[0]);
	}

	public static object IsEventComplete(object[] args)
	{
		ProtoExpression.CheckArgCount("IsEventComplete", args, new[]{"eventName"});
		
		return GameEvent.IsCompleted((string)args[0]);
	}

	public static object IsModuleActive(object[] args)
	{
		ProtoExpression.CheckArgCount("IsModuleActive", args, new[]{"eventName", "moduleName"});

		// These read prototype data and module status directly, so they answer even when the event
		// is not active. The eventName in IsEventActive goes through GetActiveEvent instead.
		ProtoGameEvent gameEvent = GameEvent.GetData((string)args[0]);
		ProtoGameEventModule module = GameEventModule.GetModuleData(gameEvent, (string)args[1]);

		return GameEventModule.GetStatus(gameEvent, module) == ModuleStatus.STATUS_ACTIVE;
	}

	public static object IsModuleEnded(object[] args)
	{
		ProtoExpression.CheckArgCount("IsModuleEnded", args, new[]{"eventName", "moduleName"});
		
		ProtoGameEvent gameEvent = GameEvent.GetData((string)args[0]);
		ProtoGameEventModule module = GameEventModule.GetModuleData(gameEvent, (string)args[1]);

		return GameEventModule.GetStatus(gameEvent, module) == ModuleStatus.STATUS_ENDED;
	}

	public static object IsModuleExpired(object[] args)
	{
		ProtoExpression.CheckArgCount("IsModuleExpired", args, new[]{"eventName", "moduleName"});

		ProtoGameEvent gameEvent = GameEvent.GetData((string)args[0]);
		ProtoGameEventModule module = GameEventModule.GetModuleData(gameEvent, (string)args[1]);

		return GameEventModule.GetStatus(gameEvent, module) == ModuleStatus.STATUS_EXPIRED;
	}

	public static object IsModuleComplete(object[] args)
	{
		ProtoExpression.CheckArgCount("IsModuleComplete", args, new[]{"eventName", "moduleName"});
		
		ProtoGameEvent gameEvent = GameEvent.GetData((string)args[0]);
		ProtoGameEventModule module = GameEventModule.GetModuleData(gameEvent, (string)args[1]);

		return GameEventModule.GetStatus(gameEvent, module) == ModuleStatus.STATUS_COMPLETE;
	}

	public static object GetModuleStartTime(object[] args)
	{
		ProtoExpression.CheckArgCount("GetModuleStartTime", args, new[]{"eventName", "moduleName"});
		
		ProtoGameEvent evt = GameEvent.GetData((string)args[0]);
		ProtoGameEventModule module = GameEventModule.GetModuleData(evt, (string)args[1]);

		return GameEventModule.GetStartTimestamp(evt, module);
	}

	public static object GetModuleEndTime(object[] args)
	{
		ProtoExpression.CheckArgCount("GetModuleEndTime", args, new[]{"eventName", "moduleName"});
		
		ProtoGameEvent evt = GameEvent.GetData((string)args[0]);
		ProtoGameEventModule module = GameEventModule.GetModuleData(evt, (string)args[1]);

		return GameEventModule.GetEndTimestamp(evt, module);
	}

	/// <summary>
	/// Does the update.
	/// </summary>
	/// <returns>
	/// The update<see cref="IEnumerator"/>
	/// </returns>
	private IEnumerator DoUpdate()
	{
		while (true)
		{
			// The wait comes first, so the first update happens CHECK_ACTIVE_SECONDS (5) seconds
			// after the loop starts. Level-ups trigger updates in between.
			yield return new WaitForSeconds(CHECK_ACTIVE_SECONDS);
			this.UpdateActiveEvents();
		}
	}

	private void AddActiveEvent(GameEvent ev)
	{
		// Add throws on a duplicate name, so callers check that the key is absent first.
		this.activeEvents.Add(ev.EventName, ev);
		ev.Start();
	}

	private GameEvent AddActiveEvent(ProtoGameEvent ev)
	{
		GameEvent newEvent = new GameEvent(ev);
		this.AddActiveEvent(newEvent);
		return newEvent;
	}

	private void RemoveActiveEvent(GameEvent ev)
	{
		this.activeEvents.Remove(ev.EventName);
		ev.OnDestroy();
	}

	/// <summary>
	/// Updates the active events.
	/// </summary>
	private void UpdateActiveEvents()
	{
		// Any FTUE stage other than -1 stops the whole update, including restores and removals, so
		// saved events stay queued until the FTUE is over.
		if(SVSingletonBehaviour<FTUEManager>.Instance.CurrentFTUEStage("Event") != -1)
		{
			// don't update during FTUE
			return;
		}

		// Saved events are resolved here rather than in RestoreFromBlobData, so it runs only once
		// this update is past the FTUE check; a missing bundle still ends an event that is
		// expiring.
		if (this.eventsToRestore != null && this.eventsToRestore.Count > 0)
		{
			foreach (GameEvent activeEvent in this.eventsToRestore)
			{
				if (this.IsDLCBundleAvailable(activeEvent.EventData.DLCBundleAndVersion))
				{
					// An expiring restored event is added so that its modules can be brought up to
					// date before it ends; an expired one is dropped without being ended again.
					if (activeEvent.IsExpiring())
					{
						this.AddActiveEvent(activeEvent);
						activeEvent.UpdateActiveModules();
						activeEvent.EndEvent();
					}
					else if (!activeEvent.IsExpired())
					{
						this.AddActiveEvent(activeEvent);
						activeEvent.RestoreActiveEvent();
					}
				}
				else
				{
					if (activeEvent.IsExpiring())
					{
						activeEvent.EndEvent();
					}
				}
			}

			// clear events, so they don't get restored a second time
			this.eventsToRestore.Clear();
		}

		// Only prototypes that are not already active are considered. Events found outside their
		// timeframe are never added; they can only be ended once, to honour endedSellItems.
		foreach (ProtoGameEvent ev in this.gameEvents)
		{
			if (!this.activeEvents.ContainsKey(ev.id))
			{
				if (GameEvent.IsInActiveTimeframe(ev))
				{
					if (GameEvent.MeetsEventRequirements(ev.id))
					{
						if (this.IsDLCBundleAvailable(ev.DLCBundleAndVersion))
						{
							GameEvent newEvent = this.AddActiveEvent(ev);

							// An event whose start has already happened, for example when the game
							// is loaded mid-event, is restored instead of started so that its
							// start sequence does not fire a second time.
							if (!newEvent.IsAlreadyStarted())
							{
								// fire off the whole sequence
								newEvent.StartEvent();
							}
							else
							{
								// fire off target might get missed, ensure correctness
								newEvent.RestoreActiveEvent();
							}
						}
						else if (!this.IsDLCBundleAvailable(ev.DLCBundleAndVersion))
						{
							ShowDLCBundleMissing();
						}
					}
				}
				else
				{
					if (GameEvent.MeetsEventRequirements(ev.id) && GameEvent.IsAlreadyEnded(ev.id) && !GameEvent.IsAlreadySold(ev.id))
					{
						// we missed an event, honor it's EndedSellItems setting
						if (ev.endedSellItems)
						{
							GameEvent newEvent = new GameEvent(ev);
							// if the event is expiring or it's expired, end it
							if(newEvent.IsExpiring() || newEvent.IsExpired())
							{
								newEvent.EndEvent();
							}
							// Its modules follow quests and items from the start; done with, it stops.
							newEvent.OnDestroy();
						}
					}

				}
			}
		}

		// Removal is deferred to this point because OnEventEnded can be raised while activeEvents
		// is being enumerated, and removing then would change the dictionary during iteration.
		foreach (GameEvent ev in this.eventsToRemove)
		{
			this.RemoveActiveEvent(ev);
		}

		this.eventsToRemove.Clear();

		// Update runs after removals, so an event that has ended is not updated again. If an
		// Update ends an event, it is only queued and will be removed on the next pass.
		foreach (KeyValuePair<string, GameEvent> kvp in this.activeEvents)
		{
			kvp.Value.Update();
		}
		
		// This counts completed update passes; it never counts the early return during FTUE.
		this.EventUpdateStatus++;
	}

	public void ShowDLCBundleMissing()
	{
		// Ensure only inform user of missing event DLC only once.
		if(_alreadyShowedMissingDataMessage)
			return;
		
		// Thou shalt not break FTUE!
		if(FTUEManager.IsFTUEActive())
			return;

		// Don't show the alert when a dialog is open
		if(SVUIManager.Instance.AnyOpenDialogs())
			return;
		
		_alreadyShowedMissingDataMessage = true;

		SVGenericDialog.OpenLocalized("Event_DLC_Missing_Title", "Event_DLC_Missing_Desk", "Event_DLC_Missing_Button", null, null);
	}

	public bool IsAnyEventActive()
	{
		return this.activeEvents.Count > 0;
	}

	/// <summary>
	/// Gets the newest active event.
	/// </summary>
	/// <value>
	/// The newest active event.
	/// </value>
	public GameEvent GetNewestActiveEvent()
	{
		// no active events at all
		if (this.activeEvents == null || this.activeEvents.Count == 0)
		{
			return null;
		}
		
		GameEvent newestActiveEvent = null;
		
		// find a mathcing event
		foreach (GameEvent evt in this.activeEvents.Values)
		{
			if (evt.HideInEventCenter)
			{
				// skip events marked as hidden
				continue;
			}

			if (newestActiveEvent == null)
			{
                newestActiveEvent = evt;
			}
			else if (newestActiveEvent.EndTime > evt.EndTime)
			{
                newestActiveEvent = evt;
			}
		}
		
		return newestActiveEvent;
	}

	public bool IsEventActive(string id)
	{
		GameEvent ev = this.GetActiveEvent(id);
		return ev != null;
	}
	
	public bool IsEventItem(string itemId)
	{
		if (this.gameEvents.Count == 0)
		{
			return false;
		}

		foreach (ProtoGameEvent eventDesc in this.gameEvents)
		{
			// This is a case-insensitive substring match on "<eventId>_", so an item id such as
			// "x_halloween_hat" counts for event "halloween".
			if (itemId.ToLower().Contains(eventDesc.id.ToLower() + "_"))
			{
				return true;
			}
		}

		return false;
	}

	public bool IsActiveEventItem(string itemId)
	{
		if (this.activeEvents == null || this.activeEvents.Count == 0)
		{
			return false;
		}

		foreach (GameEvent evt in this.activeEvents.Values)
		{
			if (evt.IsEventItem(itemId))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Determines if is inactive event item
	/// </summary>
	/// <param name="itemId">
	/// Id of the item <see cref="System.String"/>
	/// </param>
	/// <returns>
	/// True or false <see cref="System.Boolean"/>
	/// </returns>
	public bool IsInactiveEventItem(string itemId)
	{
		return this.IsEventItem(itemId) && !this.IsActiveEventItem(itemId);
	}

	/// <summary>
	/// Gets the active event for the item, Null if item isn't associated with an active event<see cref="GameEvent"/>
	/// </summary>
	/// <param name="itemId">
	/// Id of an event item <see cref="System.String"/>
	/// </param>
	public GameEvent GetActiveEventForItem(string itemId)
	{
		foreach (GameEvent evt in this.activeEvents.Values)
		{
			if (evt.IsEventItem(itemId))
			{
				return evt;
			}
		}
		return null;
	}

	public bool IsDLCBundleAvailable(string bundleString)
	{
		// The expected format is "bundleName,version", for example "events, 3". Any other number
		// of commas is logged and treated as not available.
		string[] args = bundleString.Split(',');
		if(args.Length != 2) {
			log.Error("Incorrect number of parameters in DLCBundleAndVersion! " + bundleString);
			return false;
		}
		return SVAssetManager.IsAssetBundleLoaded(args[0].Trim(), args[1].Trim());
	}

	private void UpdateLocalNotifications()
	{
		if(this.activeEvents.Count == 0)
		{
			return;
		}

		foreach(GameEvent evt in activeEvents.Values)
		{
			evt.UpdateLocalNotifications();	
		}
	}

	public void OpenEventCenter(EventCenterTabs.Tabs tab = EventCenterTabs.Tabs.OVERVIEW, string jumpToModule = "")
	{
		int ftueStage = SVSingletonBehaviour<FTUEManager>.Instance.CurrentFTUEStage("Event");
		if (ftueStage >= 0)
		{
			EventCenterFTUE.Open(ftueStage);
		}
		else if (this.IsAnyEventActive())
		{
			// Check for "Event_Locked" .prefab when checking for active event. 
			// This will protect e.g. Events in new account on new device
			// even if the assetbundle is not yet loaded. 
			// The DLCBundle check is performed in the GameEvent Center Class.
			SVSingletonBehaviour<DialogManager>.Instance.QueueDialogByName(this.EventCenterPrefab,
				delegate(SVDialog dialog)
				{
					EventCenter eventdialog = dialog.GetComponent<EventCenter>();
					if (eventdialog != null)
					{
						eventdialog.SetTab(tab, string.Empty);

						if (!string.IsNullOrEmpty(jumpToModule) && this.EventCenter != null)
						{
							this.EventCenter.JumpToModule(jumpToModule);
						}
					}
				});
		}
		else
		{
			SVSingletonBehaviour<DialogManager>.Instance.QueueDialogByName(this._eventDialogNoEventName, null);
		}
	}
	
	public GameEvent GetActiveEvent(string eventName)
	{
		if(String.IsNullOrEmpty(eventName)) 
		{
			return null;
		}

		// Until all entities are loaded, every event reports as inactive, including through the
		// IsEventActive expression.
		if(!SVEntityChunkManager.AllEntitiesLoaded) 
		{
			return null;
		}

		if(this.activeEvents == null) 
		{
			return null;
		}

		GameEvent evt;
	
		if (this.activeEvents.TryGetValue(eventName, out evt))
		{
			return evt;
		}
		else
		{
			return null;
		}
	}

	public HT LoadHud<HT>(string transformId, string hudPrefab) where HT : UnityEngine.Component
	{
		SVHud svHud = SVUIManager.Instance.CurrentHud;
		if (svHud == null)
		{
			return null;
		}
		
		HUD hud = svHud.GetComponent<HUD>();
		if (hud == null)
		{
			return null;
		}
		
		GameObject eventNode = hud.eventAttachmentNode;
		if (eventNode == null)
		{
			return null;
		}
		
		Transform foundTransform = eventNode.transform.Find(transformId);
		if (foundTransform != null)
		{
			// An existing node is reused, so repeated calls return the same HUD component rather
			// than stacking copies.
			HT[] initializers = foundTransform.GetComponentsInChildren<HT>(true);
			return initializers.Length > 0 ? initializers[0] : null;
		}
		
		UnityEngine.Component prefab = SVAssetManager.Load<UnityEngine.Component>(hudPrefab);
		
		if (prefab == null)
		{
			return null;
		}
		
		GameObject go = NGUITools.AddChild(eventNode, prefab.gameObject);
		go.name = transformId;
		
		HT[] inits = go.GetComponentsInChildren<HT>(true);
		if (inits.Length == 0)
		{
			// A prefab with no component of type HT is discarded, so no empty node is left under
			// eventNode. The returned component is left inactive for the caller to show.
			UnityEngine.Object.Destroy(go);
			return null;
		}

		inits[0].gameObject.SetActive(false);
			
		return inits[0];
	}


	public void GiveRewards(ProtoGameEventReward rewards, string eventName, string moduleName, System.Action callback)
	{		
		if (rewards == null)
		{
			return;	
		}
		
		// Loot is keyed by item id; a table roll that contains rewardItem again adds to its amount.
		SODictionary<int> loot = new SODictionary<int>();
		
		// to make logic simpler, just make any rewards into loot
	
		if (!string.IsNullOrEmpty(rewards.rewardItem))
		{
			loot.Add(rewards.rewardItem, 1);
		}
		
		if (!string.IsNullOrEmpty(rewards.lootTableId))
		{
			SODictionary<int> lootFromTable = SVSingletonBehaviour<LootTableManager>.Instance.RollDoobers(rewards.lootTableId, null).ToSODictionary();
			
			if (lootFromTable != null)
			{
				foreach (KeyValuePair<string, int> item in lootFromTable)
				{
					loot.AddWith(item.Key, item.Value);
				}
			}
		}
		
		this.ShowRewardDialog(loot, eventName, moduleName, callback);
	}

	/// <summary>
	/// Shows the reward dialog for the given events reward.  If a module is specified, the module is marked as rewarded, otherwise the event is.
	/// The loot and callback will be called after the reward is animated at the appropriate time.
	/// The function will take care of marking an event as having been rewarded.
	/// </summary>
	/// <param name="loot">The loot to show as the reward</param>
	/// <param name="eventName">GameEvents ProtoGameEvent this reward is for</param>
	/// <param name="moduleName">GameEvents ProtoGameEventModule this reward is for, or an empty string if it's not for a module</param>
	/// <param name="callback">A function to call after the rewards are animated and complete (but before the reward is animated off screen)</param>
	public void ShowRewardDialog(SODictionary<int> loot, string eventName, string moduleName, System.Action callback)
	{
		SVSingletonBehaviour<DialogManager>.Instance.QueueDialogByName(this._progressCompletionDialogPrefabName,
			delegate(SVDialog dialog) 
			{
				GameEventProgressCompletionDialog completionDialog = dialog.GetComponent<GameEventProgressCompletionDialog>();
		
				if(completionDialog == null) 
				{ 
					return; 
				}
		
				completionDialog.Setup(loot, eventName, moduleName, false, callback);
				
				// send an event to say it's been rewarded
				SVSingletonBehaviour<GameEventManager>.Instance.RaiseEventOrModuleRewarded(eventName, moduleName);});
	}

	public void DebugFakeTimestamp(long newTimestamp)
	{
		// Only the offset from the real clock is stored. For example, an override of 1000 when the
		// real time is 400 gives a delta of 600, and that gap stays the same as real time
		// advances.
		SVTime.OverrideTimestampDelta = newTimestamp - SVTime.CurrentUnix();
	}
}
