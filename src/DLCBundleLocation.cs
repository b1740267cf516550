/// <summary>
/// Where a bundle of assets comes from: shipped with the game, or downloaded.
/// </summary>
public enum DLCBundleLocation
{
	Bundled,
	DLC
}
