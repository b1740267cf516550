/// <summary>
/// A level the player can reach.
/// </summary>
public class ProtoLevel : ProtoData
{
}
