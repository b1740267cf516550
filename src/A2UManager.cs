/*
 * Tracks whether the game was launched from A2U and when a reward was last claimed, and exposes
 * both to ProtoExpression as functions. Awake registers the component for user blob saving, where
 * only the claim timestamp persists.
 */
using System.Collections.Generic;
using UnityEngine;

public class A2UManager : SVSingletonBehaviour<A2UManager>, IUserBlobCallbacks2
{
	private long _lastRewardClaimedTimestamp;
	private bool _userLaunchedFromA2U;
	private string _a2uId;

	public void Awake()
	{
		SVSingletonBehaviour<SVGameManager>.Instance.RegisterComponentForUserBlob(this);

		ProtoExpressionInit();
	}

	private void OnDestroy()
	{
	}

	private void OnLaunchFromA2U(Dictionary<string, object> data)
	{
		// this is not saved in the user blob
		_userLaunchedFromA2U = true;
		// Throws if data lacks a "rewardid" key or its value is not a string.
		_a2uId = (string)data["rewardid"];
	}

	// sets the time to the current utc
	public void SetRewardClaimed()
	{
		_lastRewardClaimedTimestamp = SVTime.CurrentUnix();
	}

	public string GetA2URewardId()
	{
		return _a2uId;
	}

	[ProtoExpressionMethodTableSetup]
	private static void ProtoExpressionInit()
	{
		ProtoExpression.RegisterFunction("isGameLaunchedFromA2U", null, isGameLaunchedFromA2U);

		ProtoExpression.RegisterFunction("timeElapsedSinceLastRewardClaim", null, timeElapsedSinceLastRewardClaim);
	}

	public static object isGameLaunchedFromA2U(object[] args)
	{
		if (A2UManager.Instance == null)
		{
			return false;
		}

		return A2UManager.Instance._userLaunchedFromA2U;
	}

	public static object timeElapsedSinceLastRewardClaim(object[] args)
	{
		if (A2UManager.Instance == null)
		{
			return -1;
		}
		// Zero or less means no claim was ever recorded, reported as int.MaxValue.
		if( A2UManager.Instance._lastRewardClaimedTimestamp <= 0)
		{
			return int.MaxValue;
		}
		// For example, a claim at 1000 and a current time of 1600 returns 600, boxed as a long.
		return SVTime.CurrentUnix() - A2UManager.Instance._lastRewardClaimedTimestamp;
	}

	public Dictionary<string, object> GetBlobDataToSave()
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary["lastRewardClaimedTimestamp"] = this._lastRewardClaimedTimestamp;
		return dictionary;
	}

	public void RestoreFromBlobData(Dictionary<string, object> dict)
	{
		// The unbox to long throws unless the stored value is a boxed long.
		this._lastRewardClaimedTimestamp = (long)dict["lastRewardClaimedTimestamp"];
	}
}
