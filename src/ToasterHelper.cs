using System;
using UnityEngine;

/// <summary>
/// Shows the game's toasters: one that offers to buy what is missing for a cost, calling onBuy
/// when its button is pressed.
/// </summary>
public static class ToasterHelper
{
	private const string BuyoutToasterPrefab = "UI/BuyoutToaster";

	public static GameObject ShowBuyoutToaster(string top, string bottom, int cost, Action onBuy)
	{
		GameObject toaster = (GameObject)UnityEngine.Object.Instantiate(SVAssetManager.Load<GameObject>(BuyoutToasterPrefab));
		SVToasterView view = toaster.GetComponent<SVToasterView>();
		view.TopLabel.text = top;
		view.BottomLabel.text = bottom;
		view.CostLabel.text = cost.ToString();
		view.BuyButton.Clicked += button =>
		{
			SVToaster.DismissToaster(toaster);
			onBuy();
		};
		SVToaster.Show(toaster);
		return toaster;
	}
}
