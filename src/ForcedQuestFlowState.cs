/// <summary>
/// The state of the game while the tutorial leads the player through its quests.
/// </summary>
public class ForcedQuestFlowState : SVGameState
{
}
