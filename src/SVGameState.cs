using UnityEngine;

/// <summary>
/// A state the game can be in (SVGameStateManager keeps them stacked).
/// </summary>
public class SVGameState : MonoBehaviour
{
}
