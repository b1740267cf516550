/// <summary>
/// How the HUD moves when a screen asks it to.
/// </summary>
public enum HUDTweenType
{
	disperse
}
