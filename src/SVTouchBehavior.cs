using UnityEngine;

/// <summary>
/// An object of the game board that the player's gestures reach: a tap on it (the engine's
/// OnMouseUpAsButton) comes to OnTouch, which says whether it took the gesture.
/// </summary>
public class SVTouchBehavior : MonoBehaviour
{
	public virtual bool OnTouch(SVGestureEvent gesture)
	{
		return false;
	}

	private void OnMouseUpAsButton()
	{
		OnTouch(new SVTapEvent { Position = transform.position });
	}
}
