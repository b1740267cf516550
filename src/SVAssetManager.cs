using UnityEngine;

/// <summary>
/// Loads the game's assets. A data file downloaded after the game shipped is read from
/// DownloadedProtoDBPath in place of the one the game ships with.
/// </summary>
public class SVAssetManager : SVSingletonBehaviour<SVAssetManager>
{
	public static string DownloadedProtoDBPath { get; set; }

	public static T Load<T>(string path) where T : Object
	{
		return Resources.Load<T>(path);
	}
}
