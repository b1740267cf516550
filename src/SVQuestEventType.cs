/// <summary>
/// What happened to a quest, as SVEngineNotifications.QuestEvent tells it.
/// </summary>
public enum SVQuestEventType
{
	Started,
	Completed
}
