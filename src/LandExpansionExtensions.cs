using UnityEngine;


public static class LandExpansionExtensions
{
	private static int _tilesPerExpansion
	{
		get { return (int)SVProtoDatabase.GetSetting("tilesPerExpansion"); }
	}

	private static float _tileSize
	{
		get { return (float)SVProtoDatabase.GetSetting("tileSize"); }
	}

	public static Vector3 position(
		this ProtoLandExpansion le)
	{
		// Adding 0.5 gives the expansion's centre, not its corner; e.g. x=2, tileSize 1, 4 tiles per
		// expansion gives 10.
		return new Vector3((le.x + 0.5f) * _tileSize * _tilesPerExpansion, 0, (le.y + 0.5f) * _tileSize * _tilesPerExpansion);
	}
}
