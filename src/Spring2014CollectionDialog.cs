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
	/// Opens the egg's hatch.
	/// </summary>
	public void OnHatchClick()
	{
		Spring2014EggHatch hatch = SVUIManager.Instance.OpenCustomDialog<Spring2014EggHatch>();
		hatch.Setup();
	}

	private void Spring2014CloseCollectionDialog()
	{
		SVUIManager.Instance.CloseDialog(gameObject);
	}
}
