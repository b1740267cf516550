/// <summary>
/// The message of the day of a leaderboard that has begun.
/// </summary>
public class LeaderboardMOTD : SVDialog
{
	public UILabel TextLabel;

	public void Setup(string text)
	{
		TextLabel.text = Wellezo.Zdk.ZLocalization.ZLoc.T("Dialogs", text);
	}
}
