using System.Collections.Generic;

/// <summary>
/// The alerts the game shows the player (the badges on quests and the market), by id with their
/// category.
/// </summary>
public class SVAlertManager : SVSingletonBehaviour<SVAlertManager>
{
	private readonly Dictionary<string, string> _alerts = new Dictionary<string, string>();

	public static void AddAlert(string id, string category)
	{
		Instance._alerts[id] = category;
	}

	public bool ExistsForId(string id)
	{
		return _alerts.ContainsKey(id);
	}
}
