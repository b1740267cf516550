using UnityEngine;

/// <summary>
/// A screen that SVUIManager opened. The device's back button closes it, unless the screen
/// handles the button itself (by overriding OnBackButton, or with an IHardwareBackButtonHandler
/// that keeps it open).
/// </summary>
public class SVDialog : MonoBehaviour
{
	/// <summary>Called when SVUIManager closes the screen.</summary>
	public System.Action CloseDelegate;

	/// <summary>Whether the screen animates as it opens and closes; nothing is drawn here.</summary>
	public bool AnimateOnOpen { get; set; }

	public bool AnimateOnClose { get; set; }

	public void CloseDialog(bool animate, bool immediate)
	{
		SVUIManager.Instance.CloseDialog(gameObject, animate);
	}

	public virtual void OnBackButton()
	{
		BackButtonFlags flags = new BackButtonFlags { BackButtonEnabled = true, CloseDialogInEngine = true };
		IHardwareBackButtonHandler handler = GetComponent<IHardwareBackButtonHandler>();
		if (handler != null)
		{
			handler.OnHardwareBackButtonPressed(ref flags);
		}
		if (flags.BackButtonEnabled && flags.CloseDialogInEngine)
		{
			SVUIManager.Instance.CloseDialog(gameObject);
		}
	}
}
