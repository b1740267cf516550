/// <summary>
/// Buildings that customer service grants the player (or takes back), kept with the player's
/// items.
/// </summary>
public class CSGrantManager : SVSingletonBehaviour<CSGrantManager>
{
	public void AddOrRemoveCSGrantBuilding(string item, int count)
	{
		GameInventoryManager.Instance.Add(GameInventoryManager.Items, item, count, "cs_grant/" + item);
	}
}
