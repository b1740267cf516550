using System.Collections.Generic;

/// <summary>
/// The screen of a timed event's or module's reward: it gives the loot into the inventory (unless
/// it only shows it), lists it, and then calls the callback.
/// </summary>
public class GameEventProgressCompletionDialog : SVDialog
{
	public UILabel RewardLabel;

	public void Setup(SODictionary<int> loot, string eventName, string moduleName, bool showOnly, System.Action callback)
	{
		List<string> rewards = new List<string>();
		foreach (KeyValuePair<string, int> item in loot)
		{
			if (!showOnly)
			{
				SVInventoryManager.Instance.Credit(item.Key, item.Value, "event_reward/" + eventName + "/" + moduleName);
			}
			rewards.Add(item.Value + " " + item.Key);
		}
		if (RewardLabel != null)
		{
			RewardLabel.text = string.Join(", ", rewards.ToArray());
		}
		if (!showOnly)
		{
			SVGameManager.SaveGameProgress();
		}
		if (callback != null)
		{
			callback();
		}
	}
}
