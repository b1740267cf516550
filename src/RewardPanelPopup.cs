/*
 * Shows a reward tooltip when the object is pressed, spawning tooltipPrefab at tooltipLocation. If
 * the Item has a loot table id, the tooltip lists every potential reward from that table;
 * otherwise it shows a generic reward text.
 */
using System.Collections.Generic;
using UnityEngine;
using Wellezo.Zdk.ZLocalization;
public class RewardPanelPopup : MonoBehaviour
{
    public SVTooltip tooltipPrefab;
    public Transform tooltipLocation;
    public ProtoInventoryItem Item
    {
        get;
        set;
    }
    private void Start()
    {
    }
    private void Update()
    {
    }
    private void OnPress(bool isDown)
    {
        // Only the press-down event builds and shows the tooltip; the release does nothing.
        if (isDown)
        {
            string text = ZLoc.T2("Dialogs", "QuestDialog_Reward_Tooltip", new object[0]);
            if (this.Item != null && !string.IsNullOrEmpty(this.Item.lootTableId))
            {
                LootParameters lootParameters = new LootParameters(null);
                lootParameters.IsUI = false;
                // The keys are item ids to look up through ItemManager, and the values are reward
                // amounts.
                Dictionary<string, int> potentialRewards = SVSingletonBehaviour<LootTableManager>.Instance.GetPotentialRewards(this.Item.lootTableId, lootParameters);
                text = ZLoc.T2("Dialogs", "QuestDialog_PossibleRewards", new object[0]);
                foreach (KeyValuePair<string, int> reward in potentialRewards)
                {
                    ProtoInventoryItem item = SVSingletonBehaviour<ItemManager>.Instance.GetItem(reward.Key);
                    // Each reward adds its own line, so two rewards give a header plus two item
                    // lines.
                    text += string.Format("\n{0}", ZLoc.T2("Dialogs", "QuestDialog_PossibleReward_Item", new object[]
					{
						"amount",
						reward.Value,
						"itemName",
						item.GetItemNameToken(reward.Value)
					}));
                }
            }
            SVTooltip.AddTooltip(this.tooltipLocation.gameObject, this.tooltipPrefab.gameObject, text);
        }
    }
}
