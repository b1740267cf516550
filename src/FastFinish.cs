using System;
using UnityEngine;

/// <summary>
/// The timer of the entity's wait (on a child of the entity): the seconds it has left, shown in
/// its label (UpdateCustomLabel writes the label where one is set); NoBuyout is whether its wait
/// may not be bought out.
/// </summary>
public class FastFinish : MonoBehaviour
{
	public UILabel Label;

	public bool NoBuyout { get; set; }

	public Action<UILabel> UpdateCustomLabel;

	private ObjectWaitStage Stage
	{
		get { return transform.parent == null ? null : transform.parent.GetComponent<ObjectWaitStage>(); }
	}

	public long GetSecondsLeft()
	{
		return Stage == null ? 0 : Stage.SecondsLeft;
	}

	private void Update()
	{
		if (Label == null)
		{
			return;
		}
		if (UpdateCustomLabel != null)
		{
			UpdateCustomLabel(Label);
		}
		else
		{
			Label.text = SVTime.SecondsAsFormattedString((int)GetSecondsLeft());
		}
	}
}
