/// <summary>
/// A component added to an entity while the game runs (not by its prefab), which keeps its own
/// state in the save.
/// </summary>
public interface IDynamicComponent
{
}
