/*
 * Tracks how long a tree entity has existed and how often it has been collected, then destroys it
 * or swaps it for another prefab once its limit is reached. Awake reads the limit as either a
 * bracketed time span or a plain collect count. Collect events from tap stages inside this object
 * raise the harvest count. CheckExpiration then either converts the tree or schedules
 * MonitorExpiration to check again later. The four counters go out and come back through the user
 * blob callbacks, and each restore reruns the check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Wellezo.Zdk;

/// <summary>
/// Class controls the behaviour of the crown tree
/// </summary>
// Add stages manager component
[RequireComponent(typeof(StagesManager))]
public class CrownTree : MonoBehaviour, IUserBlobCallbacks2
{
	#region Public Variables

	public string collectionSetting;
	public string prefabConversion;

	#endregion

	#region Local variables

	private long _creationTime;
	private int  _numHarvested;
	private int  _maxCollect;
	private long _maxTime;
	private string _protoName;
	private IEnumerator _expirationMonitor;

	#endregion

	#region Initialise Functions

	public void Awake()
	{
		SVDataScript data = gameObject.GetComponent<SVDataScript>();

		_expirationMonitor = null;
		_creationTime      = SVTime.CurrentUnix();
		_numHarvested      = 0;
		_maxCollect        = 5;
		_maxTime           = 0;
		_protoName         = data.ProtoInstanceName;

		// The proto setting named by collectionSetting is tried first; if it is empty,
		// collectionSetting itself is parsed as the value.
		string setting     = (string)SVProtoDatabase.GetSetting(collectionSetting);

		if (String.IsNullOrEmpty(setting))
			setting = collectionSetting;

		// A bracketed value is a time limit. For example, [01:00:00] gives _maxTime 3600, and with
		// a 600-second wait stage _maxCollect becomes 6.
		if (setting.StartsWith("["))
		{
			setting = setting.AfterFirst("[");
			setting = setting.BeforeFirst("]");

			_maxTime    = (long)TimeSpan.Parse(setting).TotalSeconds;
			_maxCollect = 0;

			// Need to calculate collect cycles based on stage wait time
			IProtoWaitStage waitProto = SVProtoDatabase.GetDataByTypeAndId<IProtoWaitStage>(_protoName);
			if (waitProto != null)
			{
				// Integer division truncates. A span no longer than the wait time allows one
				// collect, and with no wait proto _maxCollect stays 0.
				_maxCollect = _maxTime > waitProto.waitTime ? (int)(_maxTime / waitProto.waitTime) : 1;
			}
		}
		else
		{
			// Any other text is taken as a whole-number collect count, with no time limit.
			_maxCollect = int.Parse(setting);
			_maxTime    = 0;
		}

        // This runs before any saved blob is restored; RestoreFromBlobData checks again with the
        // saved values, which the save gives back once the tree has loaded on the board.
        CheckExpiration();
        SVSingletonBehaviour<SVGameManager>.Instance.RegisterComponentForUserBlob(this);
	}

	private void Start()
	{
        SetupFastFinish();
		// These events are static, so every tree hears every collect and wait start; the handlers
		// keep only those from this tree's own hierarchy.
		ObjectTapStage.CollectAt   += OnCollect;
		ObjectWaitStage.ObjectWaitStarted += OnGrowing;
	}

	private void OnDestroy()
	{
		// When the game manager instance is null, unregistering is skipped and only the event
		// handlers are removed.
		if (SVSingletonBehaviour<SVGameManager>.Instance != null)
		{
			SVSingletonBehaviour<SVGameManager>.Instance.UnregisterComponentFromUserBlob(this);
		}

		ObjectTapStage.CollectAt   -= OnCollect;
		ObjectWaitStage.ObjectWaitStarted -= OnGrowing;
	}

	#endregion

	#region Collection and Conversion Functions

	private void OnCollect(GameObject go)
	{
		if (IsSubObject(go))
		{
			_numHarvested++;

			CheckExpiration();
			// The tracked value is the collects left after this one, e.g. 5 allowed and 2
			// harvested reports "3".
			string cheater = SVSingletonBehaviour<CheatManager>.Instance.IsCheaterCheck("TimeAdvance") ? "cheater" : string.Empty;
			SVSingletonBehaviour<StatManager>.Instance.TrackCount("game_actions", "money_tree", _protoName, "collect", cheater, (_maxCollect - _numHarvested).ToString(), 1);
		}
	}

    /// <summary>
    /// Each time a wait stage under this tree starts, buyout suppression and the custom label are
    /// reapplied to the FastFinish children present at that moment.
    /// </summary>
    private void OnGrowing(ObjectWaitStage stage, string itemId)
	{
		if (IsSubObject(stage.gameObject))
		{
			SetupFastFinish();
		}
	}

	private void OnCustomLabel(UILabel label)
	{
		var parameters = new Dictionary<string, object>();
		// The shown time is the larger of the grow time left and the time to expiry. For example,
		// created at 1000 with _maxTime 3600, now 4000 and 120 seconds of growing gives 600.
		long time      = (long)Mathf.Max(GetGrowTime(), _creationTime + _maxTime - SVTime.CurrentUnix());
		time           = time <= 0 ? 0 : time;
		int count      = _maxCollect - _numHarvested;
		count          = count <= 0 ? 0 : count;

		parameters["count"] = count;
		parameters["time"]  = SVTime.SecondsAsFormattedString((int)time, 3);

		// Expiry text shows while any time remains, remaining-collects text while _maxCollect is
		// positive, and expired text otherwise.
		if (time > 0)
			label.text = Wellezo.Zdk.ZLocalization.ZLoc.T("Dialogs", "CrownTree_Expires", parameters);
		else if (_maxCollect > 0)
			label.text = Wellezo.Zdk.ZLocalization.ZLoc.T("Dialogs", "CrownTree_Remaining", parameters);
		else
			label.text = Wellezo.Zdk.ZLocalization.ZLoc.T("Dialogs", "CrownTree_Expired", null);
	}

	#endregion

	#region Monitoring and Checking Functions

	private IEnumerator MonitorExpiration()
	{
		float remaining = (_creationTime + _maxTime) - SVTime.CurrentUnix();
		remaining       = Mathf.Max(remaining, GetGrowTime());
		yield return remaining;

		CheckExpiration();
	}

	private void CheckExpiration()
	{
		if (_maxTime > 0)
		{
			// The previous monitor is stopped first, so at most one is pending.
			SVProcess.Kill(this, _expirationMonitor);
			_expirationMonitor = null;

			float remaining = (_creationTime + _maxTime) - SVTime.CurrentUnix();
			remaining = Mathf.Max(remaining, GetGrowTime());
			// A time-limited tree converts only when both the limit and any growing are over and
			// it is not at a tool interact stage; otherwise it is checked again later.
			if (remaining <= 0 && !WaitingToHarvest())
			{
				Convert();
			}
			else
			{
				_expirationMonitor = SVProcess.Execute(this, MonitorExpiration());
			}
		}
		else if (_maxCollect > 0 && _numHarvested >= _maxCollect)
		{
			// A count-limited tree converts once harvests reach the maximum; a maximum of 0 never
			// converts here.
			Convert();
		}
	}

	private void SetupFastFinish()
	{
		FastFinish[] components = gameObject.GetComponentsInChildren<FastFinish>();

		foreach (FastFinish component in components)
		{
			component.NoBuyout = true;
			component.UpdateCustomLabel = OnCustomLabel;
		}
	}

	/// <summary>
	/// Returns the most seconds left among all FastFinish children, or 0 if there are none.
	/// </summary>
	private float GetGrowTime()
	{
		float maxTime = 0;
		FastFinish[] components = gameObject.GetComponentsInChildren<FastFinish>();

		foreach (FastFinish component in components)
		{
			maxTime = Mathf.Max(maxTime, component.GetSecondsLeft());
		}

		return maxTime;
	}

	private bool WaitingToHarvest()
	{
		StagesManager manager = gameObject.GetComponent<StagesManager>();
		// A missing StagesManager counts as still waiting, which holds off time-based conversion.
		if (manager == null)
		{
			return true;
		}

		if (manager.currentStage is ObjectToolInteractStage)
		{
			return true;
		}

		return false;
	}

	private bool IsSubObject(GameObject go)
	{
		// Climbs from go through its parents; this is true when go is the tree itself or any
		// descendant of it.
		for (Transform current  = go.transform;
					   current != null;
					   current  = current.parent)
		{
			if (current == gameObject.transform)
			{
				return true;
			}
		}

		return false;
	}

	#endregion

	#region Expiry Functions

	/// <summary>
	/// With no conversion prefab, or one that fails to load, the tree is only destroyed; otherwise
	/// the new entity is placed at the tree's position first.
	/// </summary>
	private void Convert()
	{
		// Destroy me, convert me?
		if (String.IsNullOrEmpty(this.prefabConversion))
		{
			Destroy(gameObject);
		}
		else
		{
			GameObject prefab = SVAssetManager.Load<GameObject>(this.prefabConversion);

			if (prefab == null)
			{
				Destroy(gameObject);
				return;
			}
			else
			{
				GameObject newEntity = SVEntitiesManager.CreateEntity(prefab, this.transform.position, 1);
				SVEntitiesManager.Instance.MoveEntity(newEntity);
			}

			Destroy(gameObject);
		}
	}

	#endregion

	#region Blob Serialisation Functions

	public Dictionary<string, object> GetBlobDataToSave()
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		// These key names must match the ones read in RestoreFromBlobData.
		dict["_creationTime"]           = _creationTime;
		dict["_numHarvested"]           = _numHarvested;
		dict["_maxCollect"]             = _maxCollect;
		dict["_maxTime"]                = _maxTime;

		return dict;
	}

	public void RestoreFromBlobData(Dictionary<string, object> dict)
	{
		// Missing keys keep the values set in Awake.
		_creationTime = dict.GetOrDefault("_creationTime", _creationTime);
		_numHarvested = dict.GetOrDefault("_numHarvested", _numHarvested);
		_maxCollect   = dict.GetOrDefault("_maxCollect",   _maxCollect);
		_maxTime      = dict.GetOrDefault("_maxTime" ,     _maxTime);

		CheckExpiration();
	}

	#endregion
}
