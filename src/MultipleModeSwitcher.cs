using UnityEngine;

/// <summary>
/// Shows one of the object's modes: each mode is a child object of the mode's name.
/// </summary>
public class MultipleModeSwitcher : MonoBehaviour
{
	public string[] Modes = new string[0];

	public void SwitchModes(string mode, bool animate)
	{
		foreach (string name in Modes)
		{
			Transform child = transform.Find(name);
			if (child != null)
			{
				child.gameObject.SetActive(name == mode);
			}
		}
	}
}
