using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The watch-to-earn screen: the rewards of its stage, one cell each, and the button of the
/// stage: watch an ad (first or later view) or collect the reward.
/// </summary>
public class WatchToEarnDialog : MonoBehaviour
{
	public WatchToEarnDialogCell[] RewardCells;
	public SVButtonCallDelegate WatchButton;
	public SVButtonCallDelegate CollectButton;

	private void Awake()
	{
		WatchButton.Clicked += button => WatchToEarnManager.Instance.ShowV4VC();
		CollectButton.Clicked += button => WatchToEarnManager.Instance.GrantReward();
	}

	public void Setup(WatchToEarnManager.DialogStage stage, string lootTable, Dictionary<string, int> rewards)
	{
		bool viewing = stage == WatchToEarnManager.DialogStage.W2E_DIALOG_FIRST_VIEW || stage == WatchToEarnManager.DialogStage.W2E_DIALOG_SUBSEQUENT_VIEW;
		WatchButton.gameObject.SetActive(viewing);
		CollectButton.gameObject.SetActive(stage == WatchToEarnManager.DialogStage.W2E_DIALOG_REWARD);
		int index = 0;
		foreach (KeyValuePair<string, int> reward in rewards)
		{
			if (index >= RewardCells.Length || stage == WatchToEarnManager.DialogStage.W2E_DIALOG_NO_VIEW)
			{
				break;
			}
			ProtoInventoryItem item = ItemManager.Instance.GetItem(reward.Key);
			RewardCells[index].gameObject.SetActive(true);
			RewardCells[index].Setup(item == null ? reward.Key : item.icon, reward.Value.ToString());
			index++;
		}
		for (; index < RewardCells.Length; index++)
		{
			RewardCells[index].gameObject.SetActive(false);
		}
	}
}
