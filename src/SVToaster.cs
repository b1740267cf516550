using UnityEngine;

/// <summary>
/// The short message (toaster) shown over the game, if any.
/// </summary>
public static class SVToaster
{
	public static GameObject ActiveToaster { get; private set; }

	/// <summary>
	/// Shows a toaster in place of the one shown.
	/// </summary>
	public static void Show(GameObject toaster)
	{
		DismissAllToasters();
		ActiveToaster = toaster;
	}

	public static void DismissAllToasters()
	{
		if (ActiveToaster != null)
		{
			DismissToaster(ActiveToaster);
		}
	}

	public static void DismissToaster(GameObject toaster)
	{
		Object.Destroy(toaster);
		if (toaster == ActiveToaster)
		{
			ActiveToaster = null;
		}
	}
}
