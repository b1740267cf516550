using Wellezo.Zdk.ZLocalization;

/// <summary>
/// Tells the player the Hall of Heroes cannot open yet: below its level, or while the land still
/// loads.
/// </summary>
public class HallOfHeroesLockedPanel : SVDialog
{
	public UILabel TextLabel;

	public void Setup(bool loading)
	{
		TextLabel.text = loading ? ZLoc.T("Dialogs", "HallOfHeroes_Loading") : ZLoc.T2("Dialogs", "HallOfHeroes_Locked", "level", HallOfHeroes.EligibilityLevel);
	}
}
