/// <summary>
/// The alliance the player is in; none (null) until the player joins one.
/// </summary>
public class AllianceManager : SVSingletonBehaviour<AllianceManager>
{
	public static AllianceInfo CurrentAlliance { get; set; }
}
