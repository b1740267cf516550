using UnityEngine;

/// <summary>
/// A tooltip: a prefab with a label, shown at an anchor.
/// </summary>
public class SVTooltip : MonoBehaviour
{
	public UILabel Label;

	/// <summary>
	/// Seconds after which the tooltip goes by itself.
	/// </summary>
	public float AutoDismissInterval = 3f;

	public static void DismissAllTooltips()
	{
		foreach (SVTooltip tooltip in FindObjectsOfType<SVTooltip>())
		{
			tooltip.Hide();
		}
	}

	public void Hide()
	{
		Destroy(gameObject);
	}

	public static SVTooltip AddTooltip(GameObject anchor, GameObject prefab, string text)
	{
		GameObject tooltip = (GameObject)Instantiate(prefab);
		tooltip.transform.parent = anchor.transform;
		SVTooltip component = tooltip.GetComponent<SVTooltip>();
		component.Label.text = text;
		return component;
	}
}
