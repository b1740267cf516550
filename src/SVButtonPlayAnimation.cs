using UnityEngine;

/// <summary>
/// A button that plays an animation of its object when pressed.
/// </summary>
public class SVButtonPlayAnimation : MonoBehaviour
{
	public string AnimationName;

	private void OnClick()
	{
		if (GetComponent<Animation>() != null && !string.IsNullOrEmpty(AnimationName))
		{
			GetComponent<Animation>().Play(AnimationName);
		}
	}
}
