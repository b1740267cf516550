using UnityEngine;

/// <summary>
/// The short message (toaster) shown over the game, if any.
/// </summary>
public static class SVToaster
{
	public static GameObject ActiveToaster { get; private set; }

	public static void DismissToaster(GameObject toaster)
	{
		Object.Destroy(toaster);
		if (toaster == ActiveToaster)
		{
			ActiveToaster = null;
		}
	}
}
