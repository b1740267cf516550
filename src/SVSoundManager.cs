/// <summary>
/// The game's sound. Nothing calls on it yet but for its instance.
/// </summary>
public class SVSoundManager : SVSingletonBehaviour<SVSoundManager>
{
}
