using UnityEngine;

/// <summary>
/// The HUD over the game, as SVUIManager keeps it.
/// </summary>
public class SVHud : MonoBehaviour
{
}
