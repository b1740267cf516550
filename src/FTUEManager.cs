/// <summary>
/// The first-time user experience (the tutorial). It is active while the game is in the forced
/// quest flow, and complete once the player's FTUEComplete flag is set.
/// </summary>
public class FTUEManager : SVSingletonBehaviour<FTUEManager>
{
	public static bool IsFTUEComplete()
	{
		return GameInventoryManager.Instance != null && GameInventoryManager.Instance.GetFlag("FTUEComplete") > 0;
	}

	/// <summary>
	/// The stage of the tutorial of a feature: 0 while the tutorial is active, -1 otherwise.
	/// </summary>
	public int CurrentFTUEStage(string feature)
	{
		return IsFTUEActive() ? 0 : -1;
	}

	public static bool IsFTUEActive()
	{
		return SVSingletonBehaviour<SVGameStateManager>.Instance.CurrentState() is ForcedQuestFlowState;
	}
}
