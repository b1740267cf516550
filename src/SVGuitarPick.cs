using System;
using UnityEngine;

/// <summary>
/// A pick-shaped marker over an entity of the land, showing an icon; a tap on it calls its action.
/// </summary>
public class SVGuitarPick : SVTouchBehavior
{
	public Action OnTap;

	public override bool OnTouch(SVGestureEvent gesture)
	{
		if (gesture is SVTapEvent && OnTap != null)
		{
			OnTap();
			return true;
		}
		return false;
	}

	public void Remove()
	{
		Destroy(gameObject);
	}
}
