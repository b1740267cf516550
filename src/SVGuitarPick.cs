using System;
using UnityEngine;

/// <summary>
/// A pick-shaped marker over an entity of the land, showing an icon (and a count or a timer where
/// they are not 0); a tap on it calls its action.
/// </summary>
public class SVGuitarPick : SVTouchBehavior
{
	public int Count;
	public long EndTime;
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
