using UnityEngine;

/// <summary>
/// A reward of a collection event's collection, with how many of it the player holds.
/// </summary>
public class CollectionEventRewardCard : MonoBehaviour
{
	public UISprite Icon;
	public UILabel CountLabel;

	public void SetupReward(string rewardName, int count)
	{
		IProtoItem item = SVProtoDatabase.GetDataByTypeAndId<IProtoItem>(rewardName);
		if (item != null)
		{
			UIHelper.SetIcon(item.icon, Icon);
		}
		CountLabel.text = count.ToString();
	}
}
