/*
 * Shows SoldVisual when a purchase is notified or sold offers are waiting at start, and hides it
 * after a collection once none remain. Handlers are attached in Start and removed in OnDestroy.
 */
using UnityEngine;

public class SeafarerVisualIndicator : MonoBehaviour {
	public GameObject SoldVisual;

	// Use this for initialization
	void Start () {
		SVGameNotifications.SeafarerBuy += OnSeafarerBuy;
		SeafarerDialog.SeafarerCollectSale += OnSeafarerCollect;
		if (SeafarerManager.Instance.HasSoldOffersToCollect())
			SoldVisual.SetActive(true);
	}

	void OnDestroy() {
		SVGameNotifications.SeafarerBuy -= OnSeafarerBuy;
		SeafarerDialog.SeafarerCollectSale -= OnSeafarerCollect;
	}

	void OnSeafarerBuy(string id) {
		if (SoldVisual != null)
			SoldVisual.SetActive(true);
	}

	void OnSeafarerCollect(string itemId, int amount) {
		if (!SeafarerManager.Instance.HasSoldOffersToCollect() && SoldVisual != null)
			SoldVisual.SetActive(false);
	}
}
