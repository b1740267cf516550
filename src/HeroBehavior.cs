using UnityEngine;

/// <summary>
/// A hero on the game board, shown or hidden.
/// </summary>
public class HeroBehavior : MonoBehaviour
{
	public void SetVisibility(bool visible)
	{
		gameObject.SetActive(visible);
	}
}
