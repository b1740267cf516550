using UnityEngine;

/// <summary>
/// A friend's cell in the gift inbox: the friend's name and the line about the apps the friend
/// plays, the check box that picks the friend to send to, and for a received gift its image,
/// labels, accept button and the states it ends in (accepted, or too full to take it).
/// </summary>
public class FriendCell : MonoBehaviour
{
	public enum State
	{
		INVITE,
		SEND_GIFT,
		ACCEPT_GIFT
	}

	public UILabel NameLabel;
	public UILabel AppLabel;
	public UICheckbox GiftingCheckBox;
	public UISprite GiftImage;
	public UILabel StandardGiftLabel;
	public UILabel ExpirationTimerGiftLabel;
	public GameObject AcceptButton;
	public GameObject AcceptedState;
	public GameObject FullState;
	public GameObject nonGameFriendFrame;
	public SVLocLabel statusLabel;

	public Friend Friend { get; set; }

	public Gift Gift { get; set; }

	public State CellState { get; private set; }

	/// <summary>
	/// Drags that start on the cell go to target (the scrolling panel's hit zone).
	/// </summary>
	public GameObject ForwardTarget { get; private set; }

	public void Setup(Friend friend, State state, int index, bool selectable, string appLine)
	{
		Friend = friend;
		CellState = state;
		NameLabel.text = friend.Name;
		AppLabel.text = appLine;
		GiftingCheckBox.gameObject.SetActive(selectable && state != State.ACCEPT_GIFT);
		AcceptButton.SetActive(state == State.ACCEPT_GIFT);
	}

	public void ForwardEvents(GameObject target)
	{
		ForwardTarget = target;
	}
}
