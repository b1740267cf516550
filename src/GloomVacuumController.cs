/// <summary>
/// The tool that clears gloom from the land, while it shows in the scene.
/// </summary>
public class GloomVacuumController : SVSingletonBehaviour<GloomVacuumController>
{
	private bool _toolVisible;

	public bool IsToolVisibleInScene()
	{
		return _toolVisible;
	}

	public void EndInteractionMode(bool completed)
	{
		_toolVisible = false;
	}
}
