using UnityEngine;

/// <summary>
/// The game's managers, found by type.
/// </summary>
public static class SVGlobals
{
	public static T GetManager<T>() where T : MonoBehaviour
	{
		return SVSingletonBehaviour<T>.Instance;
	}
}
