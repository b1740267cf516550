using System;
using UnityEngine;

/// <summary>
/// Shows the game's toasters: one that tells the player something, and one that offers to buy
/// what is missing for a cost, calling onBuy when its button is pressed.
/// </summary>
public static class ToasterHelper
{
	private const string BuyoutToasterPrefab = "UI/BuyoutToaster";
	private const string InfoToasterPrefab = "UI/InfoToaster";

	/// <summary>
	/// A toaster that tells the player something.
	/// </summary>
	public static GameObject ShowInfoToaster(string text)
	{
		GameObject toaster = (GameObject)UnityEngine.Object.Instantiate(SVAssetManager.Load<GameObject>(InfoToasterPrefab));
		toaster.GetComponent<SVToasterView>().TopLabel.text = text;
		SVToaster.Show(toaster);
		return toaster;
	}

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
