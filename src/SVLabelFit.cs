using UnityEngine;

/// <summary>
/// Fits a label's text to the label's size; here text takes no room, so it always fits.
/// </summary>
public class SVLabelFit : MonoBehaviour
{
	public UILabel label
	{
		get { return GetComponent<UILabel>(); }
	}

	public void refresh()
	{
	}
}
