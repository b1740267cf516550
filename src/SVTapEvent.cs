/// <summary>
/// A tap of the player.
/// </summary>
public class SVTapEvent : SVGestureEvent
{
}
