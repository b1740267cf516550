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

	/// <summary>
	/// Whether the game has the bundle of assets at that version or a later one: a bundle of the
	/// data that ships with the game (nothing downloads one here).
	/// </summary>
	public static bool IsAssetBundleLoaded(string bundleName, string version)
	{
		int wanted;
		if (!int.TryParse(version, out wanted))
		{
			return false;
		}
		foreach (ProtoDLCBundleData bundle in SVProtoDatabase.GetSODictionaryByType<ProtoDLCBundleData>().Values)
		{
			if (bundle.bundleName == bundleName && bundle.location == DLCBundleLocation.Bundled && bundle.version >= wanted)
			{
				return true;
			}
		}
		return false;
	}
}
