/// <summary>
/// A stage of an entity's StagesManager: it begins when the entity comes to it, and completes,
/// moving the entity on to its next stage.
/// </summary>
public abstract class ObjectStage : SVTouchBehavior
{
	protected StagesManager Manager
	{
		get { return GetComponent<StagesManager>(); }
	}

	/// <summary>
	/// The id of the entity's record.
	/// </summary>
	protected string ItemId
	{
		get
		{
			SVDataScript data = GetComponent<SVDataScript>();
			return data == null ? string.Empty : data.ProtoInstanceName;
		}
	}

	protected bool IsCurrent
	{
		get { return Manager != null && Manager.currentStage == this; }
	}

	/// <summary>
	/// The stage begins; startTime is when, which a restored stage keeps.
	/// </summary>
	public abstract void Begin(long startTime);

	protected void Complete()
	{
		Manager.NextStage();
	}
}
