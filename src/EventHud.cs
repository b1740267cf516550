using UnityEngine;

/// <summary>
/// The HUD of a timed event: the time it has left and how far the player has come.
/// </summary>
public class EventHud : MonoBehaviour
{
	public UILabel TimeLabel;
	public UILabel ProgressLabel;

	public void SetVisible(bool visible)
	{
		gameObject.SetActive(visible);
	}

	public virtual void Setup(GameEvent ev)
	{
		if (TimeLabel != null)
		{
			TimeLabel.text = ev.GetRemainingTimeAsFormattedString();
		}
		if (ProgressLabel != null)
		{
			ProgressLabel.text = (int)(ev.GetProgress() * 100) + "%";
		}
	}
}
