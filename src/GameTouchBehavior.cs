/// <summary>
/// An object of the game board that the player's gestures reach, set up as it starts.
/// </summary>
public class GameTouchBehavior : SVTouchBehavior
{
	public virtual void Start()
	{
	}
}
