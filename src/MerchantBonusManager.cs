using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The merchants' bonus meter (the data's ProtoMerchantBonus): each order the player fills moves
/// the meter of the current tier on; a full meter gives a roll of the tier's loot table and moves
/// the player a tier up. A player who fills no order for the bonus's expiration time loses a tier,
/// and is told. The tier, the meter and the last fill are kept in the save.
/// </summary>
public class MerchantBonusManager : SVSingletonBehaviour<MerchantBonusManager>, IUserBlobCallbacks2
{
	private const string WarningDialogName = "MerchantBonusMeterWarningDialog";

	public int CurrentTier { get; private set; }

	public int Meter { get; private set; }

	private long _lastFillTimestamp;

	public static ProtoMerchantBonus GetData()
	{
		return SVProtoDatabase.GetSODictionaryByType<ProtoMerchantBonus>().Values.FirstOrDefault();
	}

	private void Awake()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
		SVEngineNotifications.GameDidLoad += CheckExpiration;
	}

	private void OnDestroy()
	{
		SVEngineNotifications.GameDidLoad -= CheckExpiration;
	}

	/// <summary>
	/// An order was filled: the meter moves on, and a full meter gives its tier's bonus.
	/// </summary>
	public Dictionary<string, int> AddProgress()
	{
		ProtoMerchantBonus data = GetData();
		Dictionary<string, int> bonus = new Dictionary<string, int>();
		_lastFillTimestamp = SVTime.CurrentUnix();
		if (data == null || data.tiers == null || data.tiers.Length == 0)
		{
			return bonus;
		}
		Meter++;
		ProtoMerchantBonusTier tier = data.tiers[CurrentTier];
		if (Meter >= tier.meterLength)
		{
			bonus = SVSingletonBehaviour<LootTableManager>.Instance.RollDoobers(tier.lootTableId, null);
			foreach (KeyValuePair<string, int> item in bonus)
			{
				GameInventoryManager.Instance.Add(GameInventoryManager.Currency, item.Key, item.Value, "merchant_bonus/" + tier.tier);
			}
			Meter = 0;
			CurrentTier = Mathf.Min(CurrentTier + 1, data.tiers.Length - 1);
		}
		SVGameManager.SaveGameProgress();
		return bonus;
	}

	private void CheckExpiration()
	{
		ProtoMerchantBonus data = GetData();
		if (data == null || CurrentTier == 0 || _lastFillTimestamp == 0 || SVTime.CurrentUnix() - _lastFillTimestamp < data.bonusExpirationTime)
		{
			return;
		}
		int before = CurrentTier;
		CurrentTier--;
		Meter = 0;
		_lastFillTimestamp = SVTime.CurrentUnix();
		SVGameManager.SaveGameProgress();
		SVSingletonBehaviour<DialogManager>.Instance.QueueDialogByName(WarningDialogName, delegate(SVDialog dialog)
		{
			if (dialog != null)
			{
				dialog.GetComponent<MerchantBonusMeterWarningDialog>().Setup(before, CurrentTier);
			}
		});
	}

	public Dictionary<string, object> GetBlobDataToSave()
	{
		return new Dictionary<string, object> { { "tier", CurrentTier }, { "meter", Meter }, { "lastFill", _lastFillTimestamp } };
	}

	public void RestoreFromBlobData(Dictionary<string, object> data)
	{
		CurrentTier = data.GetOrDefault("tier", 0);
		Meter = data.GetOrDefault("meter", 0);
		_lastFillTimestamp = data.GetOrDefault("lastFill", 0L);
	}
}
