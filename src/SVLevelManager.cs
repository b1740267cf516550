/// <summary>
/// The player's level. LevelUp is raised with the level the player has reached.
/// </summary>
public class SVLevelManager : SVSingletonBehaviour<SVLevelManager>
{
	public delegate void LevelUpHandler(SVLevelManager levelManager, ProtoLevel protoLevel);

	public static event LevelUpHandler LevelUp;
}
