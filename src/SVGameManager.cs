using System.Collections;
using UnityEngine;

/// <summary>
/// The game's own manager: who is playing, and the art swap that the start hands it.
/// </summary>
public class SVGameManager : SVSingletonBehaviour<SVGameManager>
{
	public static long PlayerID { get; set; }

	public GameArtSwap ArtSwap { get; set; }

	public IEnumerator StartupInitializer()
	{
		Debug.Log("Game loaded for player " + PlayerID);
		yield break;
	}
}
