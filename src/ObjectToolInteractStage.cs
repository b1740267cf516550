/// <summary>
/// A stage that a tap with the player's tool completes.
/// </summary>
public class ObjectToolInteractStage : ObjectStage
{
	public override void Begin(long startTime)
	{
	}

	public override bool OnTouch(SVGestureEvent gesture)
	{
		if (!IsCurrent || !(gesture is SVTapEvent))
		{
			return false;
		}
		Complete();
		return true;
	}
}
