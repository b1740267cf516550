/// <summary>
/// Whether the game can reach its servers; here they are on this machine, so it always can.
/// </summary>
public static class SVNetStatus
{
	public static bool IsOnline()
	{
		return true;
	}
}
