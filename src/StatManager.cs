/// <summary>
/// Added at the start by CastleMobileStartup; nothing in the game calls on it yet.
/// </summary>
public class StatManager : SVSingletonBehaviour<StatManager>
{
}
