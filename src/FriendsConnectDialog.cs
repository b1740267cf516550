using UnityEngine;

/// <summary>
/// The dialog that asks the player to connect with friends; its close button may be hidden.
/// </summary>
public class FriendsConnectDialog : MonoBehaviour
{
	public GameObject CloseButton;
}
