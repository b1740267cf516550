using UnityEngine;

/// <summary>
/// A screen that SVUIManager opened. The device's back button closes it, unless the screen
/// handles the button itself.
/// </summary>
public class SVDialog : MonoBehaviour
{
	public virtual void OnBackButton()
	{
		SVUIManager.Instance.CloseDialog(gameObject);
	}
}
