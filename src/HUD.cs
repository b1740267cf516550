using UnityEngine;

/// <summary>
/// The game's HUD: the node under which timed events put their HUDs.
/// </summary>
public class HUD : MonoBehaviour
{
	public GameObject eventAttachmentNode;
}
