using System.Collections.Generic;
using System.Linq;
using Wellezo.Zdk.ZLocalization;

/// <summary>
/// The story books of the Hall of Heroes: all of the data's, the ones the player sees now, and
/// where each stands for the player. What the player has done in the hall is kept in the
/// inventory's flags (HallOfHeroes.SetFlag), and so in the save.
/// </summary>
public class HallOfHeroesManager : SVSingletonBehaviour<HallOfHeroesManager>
{
	public enum StoryStatus
	{
		LOCKED,
		EARLY_ACCESS_AVAILABLE,
		IN_PROGRESS,
		COMPLETE
	}

	public List<ProtoStoryBook> AllStories
	{
		get { return SVProtoDatabase.GetSODictionaryByType<ProtoStoryBook>().Values; }
	}

	/// <summary>
	/// The stories the player sees: those whose expression shows them, within their time.
	/// </summary>
	public List<ProtoStoryBook> Stories
	{
		get
		{
			long now = SVTime.OverriddenCurrentUnix();
			return AllStories.Where(story => story.visibleExpression.EvaluateOrDefault(true)
				&& (story.startTimestamp == 0 || now >= story.startTimestamp)
				&& (story.endTimestamp == 0 || now < story.endTimestamp)).ToList();
		}
	}

	/// <summary>
	/// Complete once its reward is claimed; locked below its level or while its expression says
	/// so, unless the player holds its early access item (then in progress), which the player
	/// may get where it has one (early access available).
	/// </summary>
	public StoryStatus GetStoryStatus(ProtoStoryBook story)
	{
		if (HallOfHeroes.GetFlag(story.id, null, "COMPLETED"))
		{
			return StoryStatus.COMPLETE;
		}
		bool unlocked = story.unlockedExpression.EvaluateOrDefault(true) && SVSingletonBehaviour<SVLevelManager>.Instance.Level >= story.levelUnlock;
		if (unlocked)
		{
			return StoryStatus.IN_PROGRESS;
		}
		if (string.IsNullOrEmpty(story.earlyAccessItem))
		{
			return StoryStatus.LOCKED;
		}
		return GameInventoryManager.Instance.GetCount(GameInventoryManager.Currency, story.earlyAccessItem) > 0 ? StoryStatus.IN_PROGRESS : StoryStatus.EARLY_ACCESS_AVAILABLE;
	}

	/// <summary>
	/// Tells the story of the fragment's group, which counts as seen.
	/// </summary>
	public void ShowStoryDialog(ProtoStoryBookFragment fragment)
	{
		SVGenericDialog.Open(HallOfHeroes.GetText(fragment, "TITLE"), HallOfHeroes.GetText(fragment, "STORY"), ZLoc.T("Dialogs", "OK"), null, null);
		HallOfHeroes.SetGroupFlag(fragment, "SEEN_STORY", true);
	}
}
