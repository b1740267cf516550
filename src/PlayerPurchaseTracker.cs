/*
 * Stores the time of the last successful real-money purchase reported by GameMECOManager and saves
 * progress at once. It then answers whether that time lies within a given number of days of now; a
 * stored 0 means no purchase has been recorded.
 */
using System.Collections.Generic;
using Economy;
using Wellezo.Zdk;

/// <summary>
/// When the player last bought something with real money; an active payer bought within the
/// last given days.
/// </summary>
public class PlayerPurchaseTracker : SVSingletonBehaviour<PlayerPurchaseTracker>, IUserBlobCallbacks2
{
	private const long SecondsPerDay = 24 * 60 * 60;

	private long _lastPurchaseTimestamp;

	private void Awake()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
		GameMECOManager.OnPurchaseIAPProductCallback += OnPurchase;
	}

	private void OnDestroy()
	{
		// Unsubscribes so that the static event no longer holds this destroyed component.
		GameMECOManager.OnPurchaseIAPProductCallback -= OnPurchase;
	}

	private void OnPurchase(bool success, string skuId, RealMoneyPurchase purchase)
	{
		if (success)
		{
			_lastPurchaseTimestamp = SVTime.CurrentUnix();
			SVGameManager.SaveGameProgress();
		}
	}

	public bool IsActivePayer(int days)
	{
		// Compares the seconds since the purchase with whole days: for days 7 the limit is 604800
		// seconds. The product is a long because SecondsPerDay is a long.
		return _lastPurchaseTimestamp > 0 && SVTime.CurrentUnix() - _lastPurchaseTimestamp <= days * SecondsPerDay;
	}

	public Dictionary<string, object> GetBlobDataToSave()
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict["lastPurchase"] = _lastPurchaseTimestamp;
		return dict;
	}

	public void RestoreFromBlobData(Dictionary<string, object> dict)
	{
		_lastPurchaseTimestamp = dict.GetOrDefault("lastPurchase", 0L);
	}
}
