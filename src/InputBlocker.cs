using UnityEngine;

/// <summary>
/// Keeps the player's input from a camera's screen while Block is set.
/// </summary>
public class InputBlocker : MonoBehaviour
{
	public bool Block { get; set; }

	/// <summary>
	/// The camera's blocker, blocking.
	/// </summary>
	public static InputBlocker Apply(Camera camera)
	{
		InputBlocker blocker = camera.gameObject.GetComponent<InputBlocker>() ?? camera.gameObject.AddComponent<InputBlocker>();
		blocker.Block = true;
		return blocker;
	}
}
