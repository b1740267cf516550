using UnityEngine;

/// <summary>
/// A hero on the game board: its state, whose knight it is (a friend's, or the free knight), the
/// ruin it explores and when its time at the castle runs out; shown or hidden.
/// </summary>
public class HeroBehavior : MonoBehaviour
{
	public string UniqueId;
	public string PlayerName;
	public string PlayerPic;
	public bool IsFreeKnight;
	public bool IsSpent;
	public HeroState CurrentState = HeroState.DORMANT;
	public string LocationId;
	public long ExpirationTime;

	public bool IsExploring
	{
		get { return CurrentState == HeroState.BUSY; }
	}

	public void SetVisibility(bool visible)
	{
		gameObject.SetActive(visible);
	}
}
