/// <summary>
/// The save's sync with the cloud, which a screen can hold off while it is open.
/// </summary>
public static class SVCloudSync
{
	public static bool Disabled { get; set; }
}
