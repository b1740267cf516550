using UnityEngine;

/// <summary>
/// A tool the player is using on the land, with its UI while it is in use.
/// </summary>
public class ToolInteractController : SVSingletonBehaviour<ToolInteractController>
{
	public GameObject toolUIElement;

	public void EndInteractionMode()
	{
		Destroy(toolUIElement);
		toolUIElement = null;
	}
}
