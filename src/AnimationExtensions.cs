using UnityEngine;

/// <summary>
/// The game's way to play a clip of an object's animation.
/// </summary>
public static class AnimationExtensions
{
	public static void PlayAnimation(this Animation animation, string clipName, PlayMode mode = PlayMode.StopSameLayer)
	{
		animation.Play(clipName, mode);
	}
}
