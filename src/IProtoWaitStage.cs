/// <summary>
/// A record of an entity with a stage that waits: how long, in seconds.
/// </summary>
public interface IProtoWaitStage
{
	int waitTime { get; }
}
