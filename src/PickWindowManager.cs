using UnityEngine;

/// <summary>
/// The small window that shows over an entity when the player picks it.
/// </summary>
public class PickWindowManager : SVSingletonBehaviour<PickWindowManager>
{
	private GameObject _pickWindow;

	/// <summary>
	/// Shows content in a window yOffset above target, in place of any window already open.
	/// </summary>
	public Component Create(GameObject content, Transform target, float yOffset)
	{
		ShutdownPickWindow();
		_pickWindow = new GameObject("PickWindow");
		_pickWindow.transform.position = target.position + new Vector3(0f, yOffset, 0f);
		content.transform.parent = _pickWindow.transform;
		return _pickWindow.AddComponent<PickWindow>();
	}

	public bool IsPickWindowOpen()
	{
		return _pickWindow != null;
	}

	public void ShutdownPickWindow()
	{
		PickWindow window = _pickWindow == null ? null : _pickWindow.GetComponent<PickWindow>();
		if (window != null && window.DismissAction != null)
		{
			window.DismissAction();
		}
		Destroy(_pickWindow);
		_pickWindow = null;
	}
}
