using UnityEngine;

/// <summary>
/// A screen that SVUIManager opened. The device's back button closes it, unless the screen
/// handles the button itself.
/// </summary>
public class SVDialog : MonoBehaviour
{
	/// <summary>Called when SVUIManager closes the screen.</summary>
	public System.Action CloseDelegate;

	public virtual void OnBackButton()
	{
		SVUIManager.Instance.CloseDialog(gameObject);
	}
}
