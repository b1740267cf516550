using UnityEngine;
using Wellezo.Zdk.ZLocalization;

/// <summary>
/// Shows the localised text of LocKey (from the Dialogs strings) in the label beside it.
/// </summary>
[RequireComponent(typeof(UILabel))]
public class SVLocLabel : MonoBehaviour
{
	public string LocKey;

	public UILabel label
	{
		get { return GetComponent<UILabel>(); }
	}

	private void Awake()
	{
		Localize();
	}

	public void Localize()
	{
		if (!string.IsNullOrEmpty(LocKey))
		{
			GetComponent<UILabel>().text = ZLoc.T("Dialogs", LocKey);
		}
	}
}
