using System.Linq;
using Wellezo.Zdk.ZLocalization;

/// <summary>
/// The spring event's screen: the week's recipe, and the egg to hatch with it. The completion of
/// a hatch closes it (Spring2014CloseCollectionDialog).
/// </summary>
public class Spring2014CollectionDialog : SVDialog
{
	public UILabel RecipeLabel;

	public void Setup()
	{
		ProtoInventoryItem recipe = SVSingletonBehaviour<Spring2014Manager>.Instance.GetCurrentWeekRecipe();
		RecipeLabel.text = recipe == null ? string.Empty : string.Join(", ", recipe.purchaseCosts.Select(cost => cost.Value + " " + ZLoc.T("Items", cost.Key)).ToArray());
	}

	/// <summary>
	/// Opens the egg's hatch, where the player holds the week's recipe or the gems to buy the rest.
	/// </summary>
	public void OnHatchClick()
	{
		ProtoInventoryItem recipe = SVSingletonBehaviour<Spring2014Manager>.Instance.GetCurrentWeekRecipe();
		string currency = (string)SVProtoDatabase.GetSetting("HardCostCurrency");
		if (recipe != null && GameInventoryManager.Instance.GetRemainingItemsCost(recipe.purchaseCosts, GameInventoryManager.Currency) > GameInventoryManager.Instance.GetCount(GameInventoryManager.Currency, currency))
		{
			SVEngineNotifications.RaiseNeedMorePremiumCurrency("spring2014", "buyout");
			return;
		}
		Spring2014EggHatch hatch = SVUIManager.Instance.OpenCustomDialog<Spring2014EggHatch>();
		hatch.Setup();
	}

	private void Spring2014CloseCollectionDialog()
	{
		SVUIManager.Instance.CloseDialog(gameObject);
	}
}
