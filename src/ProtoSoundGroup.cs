/// <summary>
/// A group of sounds of which one plays.
/// </summary>
public class ProtoSoundGroup : ProtoData
{
}
