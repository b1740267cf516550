using System;
using UnityEngine;

/// <summary>
/// A stage in which the entity waits (grows) the waitTime of its record; ObjectWaitStarted tells
/// when it begins.
/// </summary>
public class ObjectWaitStage : ObjectStage
{
	public static event Action<ObjectWaitStage, string> ObjectWaitStarted;

	private long _endTime;

	/// <summary>
	/// The seconds the wait has left; 0 when the entity is not waiting.
	/// </summary>
	public long SecondsLeft
	{
		get { return IsCurrent ? Math.Max(0, _endTime - SVTime.CurrentUnix()) : 0; }
	}

	public override void Begin(long startTime)
	{
		IProtoWaitStage data = SVProtoDatabase.GetDataByTypeAndId<IProtoWaitStage>(ItemId);
		_endTime = startTime + (data == null ? 0 : data.waitTime);
		if (ObjectWaitStarted != null)
		{
			ObjectWaitStarted(this, ItemId);
		}
	}

	private void Update()
	{
		if (IsCurrent && SVTime.CurrentUnix() >= _endTime)
		{
			Complete();
		}
	}
}
