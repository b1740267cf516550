using UnityEngine;

/// <summary>
/// Lets the player hold an entity of the land to edit it; SellEnabled is whether it may be sold.
/// </summary>
public class HoldToEdit : MonoBehaviour
{
	public bool SellEnabled { get; set; }
}
