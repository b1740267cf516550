using System.Collections.Generic;

/// <summary>
/// The player's offers at the seafarer's, kept in the save. An offer that another player has bought
/// is sold, and waits for the player to collect its price.
/// </summary>
public class SeafarerManager : SVSingletonBehaviour<SeafarerManager>, IUserBlobCallbacks2
{
	public const string SoldStatus = "sold";

	private readonly Dictionary<string, SeafarerOffer> _offers = new Dictionary<string, SeafarerOffer>();

	private void Awake()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
	}

	public bool HasSoldOffersToCollect()
	{
		foreach (SeafarerOffer offer in _offers.Values)
		{
			if (offer.status == SoldStatus)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The player collects the price of a sold offer: its amount at its price each.
	/// </summary>
	public void CollectSale(string offerId)
	{
		SeafarerOffer offer;
		if (!_offers.TryGetValue(offerId, out offer) || offer.status != SoldStatus)
		{
			return;
		}
		_offers.Remove(offerId);
		int total = offer.amount * offer.price;
		SVInventoryManager.Instance.Credit(offer.costItem, total, "seafarer/sale");
		SVGameManager.SaveGameProgress();
		if (SeafarerDialog.SeafarerCollectSale != null)
		{
			SeafarerDialog.SeafarerCollectSale(offer.costItem, total);
		}
	}

	public Dictionary<string, object> GetBlobDataToSave()
	{
		Dictionary<string, object> offers = new Dictionary<string, object>();
		foreach (SeafarerOffer offer in _offers.Values)
		{
			offers[offer.id] = offer.Save();
		}
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict["offers"] = offers;
		return dict;
	}

	public void RestoreFromBlobData(Dictionary<string, object> dict)
	{
		_offers.Clear();
		Dictionary<string, object> offers = dict.GetOrDefault<Dictionary<string, object>>("offers", null);
		if (offers == null)
		{
			return;
		}
		foreach (KeyValuePair<string, object> pair in offers)
		{
			Dictionary<string, object> offerDict = pair.Value as Dictionary<string, object>;
			SeafarerOffer offer = offerDict == null ? null : SeafarerOffer.Load(pair.Key, offerDict, offerDict);
			if (offer != null)
			{
				_offers[offer.id] = offer;
			}
		}
	}
}
