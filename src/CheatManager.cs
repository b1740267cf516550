/*
 * Records detected cheats per type in a saved dictionary and derives per-account penalty flags
 * from remote config. Awake registers the component for user blob saves, subscribes to cheat,
 * config-change and game-load notifications, and computes the nerf code through Reset. Once the
 * game loads, a coroutine samples the clock every minute and records a TimeAdvance cheat when the
 * clock has moved backward past the tolerance. Counts and the last timestamp round-trip through
 * the blob methods, and expression scripts query them through IsCheater.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CheatManager : SVSingletonBehaviour<CheatManager>, IUserBlobCallbacks2, IUserBlobCallbacksBase
{
	/// <summary>
	/// Equals 10800, in the units SVTime.CurrentUnix returns.
	/// </summary>
	private const long maxDeltaTimeTolerance = 3 * 60 * 60;
	public enum CheatTypes { TimeAdvance=0, Leaderboard, CrownAmount };
	private enum NerfMask { Trading = 0x1, DailyBonus = 0x2 };

	private string FacebookID;
	/// <summary>
	/// Bit set tested by CheckMask; zero means no nerfs.
	/// </summary>
	private ulong _nerfCode;
	
	// user data
	private SODictionary<int> _cheats = new SODictionary<int>();
	long _lastRecordedTimestamp;
	
	public bool IsCheater { get { return (_cheats != null && _cheats.Count > 0); } }

	#region unity
	public void Awake()
	{
		ProtoExpressionInit();
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
		SVGameNotifications.CheatDetected += OnCheatDetected;
		SVZRuntime.OnZRuntimeChanged += OnZRuntimeChanged;
		SVEngineNotifications.GameDidLoad += OnGameDidLoad;
		Reset();
	}

	[ProtoExpressionMethodTableSetup]
	private static void ProtoExpressionInit()
	{
		ProtoExpression.RegisterFunction("IsCheater", "'cheattype'", IsCheaterCheck);
	}

	public Dictionary<string, object> GetBlobDataToSave()
	{
		var ret = new Dictionary<string, object>();
		ret["cheats"] = _cheats;
		ret["lastRecordedTimestamp"] = _lastRecordedTimestamp;
		return ret;
	}

	public void RestoreFromBlobData(Dictionary<string, object> dict)
	{
		// Any exception is swallowed, so entries read before a bad one stay applied, and counts
		// merge into the existing dictionary without clearing it.
		try
		{
			_lastRecordedTimestamp = dict.GetOrDefault("lastRecordedTimestamp", (long)0);

			object value;
			if (dict.TryGetValue("cheats", out value))
			{
				var data = value as Dictionary<string, object>;
				if(data != null)
				{
					foreach (var kvp in data)
						_cheats[kvp.Key] = Convert.ToInt32(kvp.Value);
				}
			}
		}
		catch(Exception){}
	}
	
	public bool IsCheaterCheck(string cheattype)
	{
		return Instance._cheats.ContainsKey(cheattype);
	}

	public static object IsCheaterCheck(object[] args)
	{
		ProtoExpression.CheckArgCount("IsCheater", args, "cheattype");
		// Expressions evaluated before the singleton exists report no cheat.
		if (Instance == null)
		{
			return false;
		}
		return Instance.IsCheaterCheck((string)args[0]);
	}

	private void OnGameDidLoad()
	{
		StartCoroutine(MonitorTimeAdvance());
	}

	private void OnDestroy()
	{
		SVZRuntime.OnZRuntimeChanged -= OnZRuntimeChanged;
		SVGameNotifications.CheatDetected -= OnCheatDetected;
		SVEngineNotifications.GameDidLoad -= OnGameDidLoad;
	}

	void OnZRuntimeChanged(Dictionary<string, object> newData, Dictionary<string, object> oldData)
	{
		Reset();
	}
	#endregion

	#region helpers
	void Reset()
	{
		FacebookID = SVGameManager.FacebookID;
		_nerfCode = 0;
		if (string.IsNullOrEmpty(FacebookID))
			return;

		if (!SVZRuntime.Values.ContainsKey("NerfFBID"))
			return;

		// Entries take the form id=number; a match with 2 after '=' sets only DailyBonus, and an
		// empty number sets uint.MaxValue so every mask matches.
		var values = SVZRuntime.Values.GetList<string>("NerfFBID");
		foreach(var s in values)
		{
			if (string.IsNullOrEmpty(s))
				continue;

			var id = s.BeforeFirst('=');
			if (id == FacebookID)
			{
				_nerfCode = uint.MaxValue;
				var number = s.AfterFirst('=');
				if (!string.IsNullOrEmpty(number))
					_nerfCode = Convert.ToUInt32(number);
				break;
			}
		}
	}
	
	private void Refresh()
	{
		// Recomputes only when the logged-in ID differs from the one Reset used, so nerf checks
		// follow account switches.
		if (SVGameManager.FacebookID != FacebookID)
			Reset();
	}

	private bool CheckMask(NerfMask mask)
	{
		return ((_nerfCode & (ulong)mask) != 0);
	}
	#endregion

	private IEnumerator MonitorTimeAdvance()
	{
		while (true)
		{
			yield return new WaitForSeconds (60);
			long curTime = SVTime.CurrentUnix();
			// Fires only on a backward move beyond tolerance: last 100000, current 89000 gives
			// 89000 < 89200, flagged; forward jumps never flag.
			if (curTime < _lastRecordedTimestamp - maxDeltaTimeTolerance)
				OnCheatDetected(CheatTypes.TimeAdvance);
			_lastRecordedTimestamp = curTime;
			SVGameManager.SaveGameProgress();
		}
	}
	
	private void OnCheatDetected(CheatTypes cheatType)
	{
		// Increment the amount of times this cheat was detected by 1 up to 1000.
		int cheatCount = _cheats.GetOrDefault(cheatType.ToString(), 0);
		// The cap keeps the count at 1000 once reached.
		cheatCount = Mathf.Clamp(cheatCount + 1, 1, 1000);
		_cheats[cheatType.ToString()] = cheatCount;
		SVGameManager.SaveGameProgress ();
	}

	public bool NerfTrading()
	{
		Refresh();
		return CheckMask(NerfMask.Trading);
	}

	public bool NerfDailyBonus()
	{
		Refresh();
		return CheckMask(NerfMask.DailyBonus);
	}

}
