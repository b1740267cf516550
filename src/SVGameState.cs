using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A state the game can be in (SVGameStateManager keeps them stacked). While current, its
/// listeners get the player's gestures, first added first; with guiTouchSwallow, a gesture no
/// listener takes goes no further.
/// </summary>
public class SVGameState : MonoBehaviour
{
	public bool guiTouchSwallow = true;

	private readonly List<IGestureListener> _listeners = new List<IGestureListener>();

	public virtual void Setup()
	{
	}

	public virtual void OnEnterState()
	{
	}

	public virtual void OnExitState()
	{
		_listeners.Clear();
	}

	public void AddListener(IGestureListener listener)
	{
		if (listener != null && !_listeners.Contains(listener))
		{
			_listeners.Add(listener);
		}
	}

	/// <summary>
	/// Whether the state took the gesture.
	/// </summary>
	public bool HandleGesture(SVGestureEvent gesture)
	{
		foreach (IGestureListener listener in _listeners.ToArray())
		{
			if (listener.HandleGesture(gesture))
			{
				return true;
			}
		}
		return guiTouchSwallow;
	}
}
