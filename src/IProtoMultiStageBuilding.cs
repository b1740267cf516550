/// <summary>
/// Marks a kind of record; nothing is asked of it.
/// </summary>
public interface IProtoMultiStageBuilding
{
}
