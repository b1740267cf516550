using UnityEngine;

/// <summary>
/// A tab of a screen, shown selected.
/// </summary>
public class GameSettingsTab : MonoBehaviour
{
	public bool Selected { get; private set; }

	public void Select()
	{
		Selected = true;
	}
}
