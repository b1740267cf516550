/// <summary>
/// Where a quest stands for the player: not started until its requirements hold, active while
/// its tasks are under way, complete once they are all done.
/// </summary>
public enum ProtoQuestState
{
	NOT_STARTED,
	ACTIVE,
	COMPLETE
}
