using System;

/// <summary>
/// Asks the HUD to move out of the way of a screen (RaiseTween) and back (RaiseReset).
/// </summary>
public static class HUDTween
{
	public static event Action<HUDTweenType, bool> Tween;

	public static void RaiseTween(HUDTweenType type)
	{
		if (Tween != null)
		{
			Tween(type, true);
		}
	}

	public static void RaiseReset(HUDTweenType type, Action onComplete = null)
	{
		if (Tween != null)
		{
			Tween(type, false);
		}
		if (onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary>
	/// Moves the HUD out of the way at once.
	/// </summary>
	public static void DisperseHudInstantly()
	{
		RaiseTween(HUDTweenType.disperse);
	}
}
