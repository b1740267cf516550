using System.Collections.Generic;

/// <summary>
/// Rewards handed out together ("doobers"): a count per item.
/// </summary>
public class DooberBatch
{
	public DooberBatch()
	{
		Doobers = new Dictionary<string, int>();
	}

	public Dictionary<string, int> Doobers { get; private set; }
}
