/// <summary>
/// Something that takes the player's gestures while its game state is current; it says whether it
/// took the gesture.
/// </summary>
public interface IGestureListener
{
	bool HandleGesture(SVGestureEvent gesture);
}
