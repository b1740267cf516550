using System.Collections.Generic;
using UnityEngine;
using Wellezo.Zdk.ZLocalization;

/// <summary>
/// The screen of the Hall of Heroes: it sets up the hall (HallPrefab) with a wall window for each
/// story the player sees, and the index of the stories, each with its title and status; an entry
/// is where its window stands on the wall, and a tap on it goes to the window, where the
/// fragments the player holds wait to be placed.
/// </summary>
public class HallOfHeroesDialog : SVDialog
{
	public GameObject HallPrefab;
	public GameObject IndexEntryPrefab;
	public GameObject IndexEntries;
	public UILabel TooltipLabel;

	private readonly Dictionary<string, GameObject> _entries = new Dictionary<string, GameObject>();

	public HallOfHeroes Hall { get; private set; }

	public bool Faded { get; private set; }

	private void Awake()
	{
		Hall = ((GameObject)Instantiate(HallPrefab)).GetComponent<HallOfHeroes>();
		Hall.Dialog = this;
		// The windows are set up on the wall in view; GotoWindow then shows what is asked for.
		Hall.State = HallOfHeroes.ViewState.Hall;
		int index = 0;
		foreach (ProtoStoryBook story in SVSingletonBehaviour<HallOfHeroesManager>.Instance.Stories)
		{
			GameObject entry = NGUITools.AddChild(IndexEntries, IndexEntryPrefab);
			entry.name = story.id;
			string id = story.id;
			entry.GetComponent<SVButtonCallDelegate>().Clicked += button => GotoWindow(id);
			_entries[story.id] = entry;
			Hall.SetupStory(entry, index++, story);
		}
	}

	private void OnDestroy()
	{
		if (Hall != null)
		{
			Destroy(Hall.gameObject);
		}
	}

	/// <summary>
	/// Shows the index, with each story's title and status.
	/// </summary>
	public void ShowIndex(bool animate)
	{
		foreach (ProtoStoryBook story in SVSingletonBehaviour<HallOfHeroesManager>.Instance.Stories)
		{
			GameObject entry = _entries[story.id];
			entry.transform.Find("Title").GetComponent<UILabel>().text = ZLoc.T("StoryBook", story.id.ToUpper() + "_TITLE");
			entry.transform.Find("Status").GetComponent<UILabel>().text = ZLoc.T("StoryBook", "STATUS_" + SVSingletonBehaviour<HallOfHeroesManager>.Instance.GetStoryStatus(story));
		}
	}

	/// <summary>
	/// Goes to the window of a story, or to the index with none.
	/// </summary>
	public void GotoWindow(string id)
	{
		GameObject entry;
		if (string.IsNullOrEmpty(id) || !_entries.TryGetValue(id, out entry))
		{
			Hall.FadeToState(HallOfHeroes.ViewState.Index, () => ShowIndex(false));
			return;
		}
		Hall.FadeToState(HallOfHeroes.ViewState.Hall, () =>
		{
			HallOfHeroesCard card = Hall.GetSegment(entry).GetComponentInChildren<HallOfHeroesCard>();
			card.StageUnplacedFragments();
			card.HighlightStories();
		});
	}

	public void ShowTooltip(string text, Vector3 position, string icon)
	{
		TooltipLabel.text = text;
	}

	public void ShowToaster(string text)
	{
		ToasterHelper.ShowInfoToaster(text);
	}

	/// <summary>
	/// Dims the screen (while the hall celebrates a story), or brings it back.
	/// </summary>
	public void Fade(bool faded)
	{
		Faded = faded;
	}
}
