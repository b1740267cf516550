using UnityEngine;

/// <summary>
/// A gesture of the player on the game board, where it was made.
/// </summary>
public class SVGestureEvent
{
	public Vector3 Position { get; set; }
}
