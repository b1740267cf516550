using UnityEngine;

/// <summary>
/// A reward of a holiday's progress: its icon and amount, and the mark that shows it is won.
/// </summary>
public class HolidayProgressRewardCell : MonoBehaviour
{
	public UISprite Icon;
	public UILabel AmountLabel;
	public GameObject CompletionGroup;
}
