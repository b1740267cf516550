using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The stack of the game's states; the current one is on top. A state is set up when pushed; the
/// one on top is entered and the one it covers or replaces is left. The player's taps go to the
/// current state.
/// </summary>
public class SVGameStateManager : SVSingletonBehaviour<SVGameStateManager>
{
	private readonly List<SVGameState> _states = new List<SVGameState>();

	private void Update()
	{
		if (Input.GetMouseButtonUp(0) && CurrentState() != null)
		{
			CurrentState().HandleGesture(new SVTapEvent { Position = Input.mousePosition });
		}
	}

	public SVGameState CurrentState()
	{
		return _states.Count > 0 ? _states[_states.Count - 1] : null;
	}

	public void PushGameState(SVGameState state)
	{
		if (CurrentState() != null)
		{
			CurrentState().OnExitState();
		}
		_states.Add(state);
		if (state != null)
		{
			state.Setup();
			state.OnEnterState();
		}
	}

	public void PopGameState()
	{
		if (_states.Count > 0)
		{
			if (CurrentState() != null)
			{
				CurrentState().OnExitState();
			}
			_states.RemoveAt(_states.Count - 1);
			if (CurrentState() != null)
			{
				CurrentState().OnEnterState();
			}
		}
	}
}
