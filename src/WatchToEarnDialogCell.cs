/*
 * Shows one reward in the watch-to-earn dialog: an icon set by sprite name and a text count.
 */
using UnityEngine;

public class WatchToEarnDialogCell : MonoBehaviour
{
	private static readonly ZLogger.Logger log = new ZLogger.Logger(typeof(WatchToEarnDialogCell));

	public UISprite RewardIcon;
	public UILabel RewardCount;
	public void Setup(string icon, string amount)
	{
		UIHelper.SetIcon(icon,RewardIcon);
		RewardCount.text = amount;
	}
}
