using UnityEngine;

/// <summary>
/// The small window that shows over an entity when the player picks it.
/// </summary>
public class PickWindowManager : SVSingletonBehaviour<PickWindowManager>
{
	private GameObject _pickWindow;

	public bool IsPickWindowOpen()
	{
		return _pickWindow != null;
	}

	public void ShutdownPickWindow()
	{
		Destroy(_pickWindow);
		_pickWindow = null;
	}
}
