using System.Collections.Generic;

/// <summary>
/// The stack of the game's states; the current one is on top.
/// </summary>
public class SVGameStateManager : SVSingletonBehaviour<SVGameStateManager>
{
	private readonly List<SVGameState> _states = new List<SVGameState>();

	public SVGameState CurrentState()
	{
		return _states.Count > 0 ? _states[_states.Count - 1] : null;
	}

	public void PushGameState(SVGameState state)
	{
		_states.Add(state);
	}

	public void PopGameState()
	{
		if (_states.Count > 0)
		{
			_states.RemoveAt(_states.Count - 1);
		}
	}
}
