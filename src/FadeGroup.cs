using UnityEngine;

/// <summary>
/// Fades a part of a screen in and out, by its alpha.
/// </summary>
public class FadeGroup : MonoBehaviour
{
	public float Alpha { get; set; }
}
