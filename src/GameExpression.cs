/// <summary>
/// Sets up the expression functions at the start: those that marked methods register, and the
/// game's script functions that no marked method registers.
/// </summary>
public class GameExpression : SVSingletonBehaviour<GameExpression>
{
	private void Awake()
	{
		ProtoExpression.SetupMethodTable();
		ProtoExpression.RegisterFunction("isFlagSet", "'flagName'", GameInventoryManager.isFlagSet);
		ProtoExpression.RegisterFunction("getFlag", "'flagName'", GameInventoryManager.getFlag);
		ProtoExpression.RegisterFunction("getNumSessionsToday", "'platformId'", SessionManager.GetNumSessionsToday);
		ProtoExpression.RegisterFunction("GetNumDaysLapsed", null, SessionManager.GetNumDaysLapsed);
	}
}
