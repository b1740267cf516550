using UnityEngine;

/// <summary>
/// A reward that flies from where it was earned ("doober"): how long it waits, whether it
/// scatters over the land, and the colour of its amount.
/// </summary>
public class SVDoober : MonoBehaviour
{
	public float PauseTime;
	public bool DisperseOnMap = true;
	public Color TextColor;
}
