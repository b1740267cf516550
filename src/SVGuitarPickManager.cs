using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The picks shown over the entities of the land.
/// </summary>
public class SVGuitarPickManager : SVSingletonBehaviour<SVGuitarPickManager>
{
	private readonly List<SVGuitarPick> _picks = new List<SVGuitarPick>();

	/// <summary>
	/// A pick over target with the icon; the count and the timer's end that it would show (0 for
	/// none) are drawn by its art, which is not here.
	/// </summary>
	public SVGuitarPick SpawnPick(int count, long endTime, Transform target, float yOffset, string iconName, Action onTap)
	{
		GameObject go = new GameObject("Pick_" + iconName);
		go.transform.parent = target;
		go.transform.position = target.position + new Vector3(0f, yOffset, 0f);
		go.AddComponent<UISprite>().spriteName = iconName;
		SVGuitarPick pick = go.AddComponent<SVGuitarPick>();
		pick.OnTap = onTap;
		_picks.Add(pick);
		return pick;
	}

	public void Remove(SVGuitarPick pick)
	{
		_picks.Remove(pick);
	}
}
