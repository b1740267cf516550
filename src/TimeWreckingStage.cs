/// <summary>
/// A wrecking stage that waits: it completes once the building's timed stage (its record's
/// constructionTimeSeconds) has passed since it began.
/// </summary>
public class TimeWreckingStage : WreckingStage
{
	private int _seconds;
	private long _endTime;

	public override void Setup(IProtoMultiStageBuilding data)
	{
		_seconds = data == null ? 0 : data.constructionTimeSeconds;
	}

	protected override void OnActivate()
	{
		_endTime = SVTime.CurrentUnix() + _seconds;
	}

	/// <summary>
	/// A tap does not hurry the wait.
	/// </summary>
	public override void OnInteract()
	{
	}

	private void Update()
	{
		if (IsActive && SVTime.CurrentUnix() >= _endTime)
		{
			Complete();
		}
	}
}
