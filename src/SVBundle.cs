/// <summary>
/// A bundle of assets that the game loads: its name, whether the game needs it to run, its
/// checksum and its version.
/// </summary>
public class SVBundle
{
	public SVBundle(string name, bool isRequired, uint crc, int version)
	{
		this.name = name;
		this.isRequired = isRequired;
		this.crc = crc;
		this.version = version;
	}

	public string name { get; private set; }

	public bool isRequired { get; private set; }

	public uint crc { get; private set; }

	public int version { get; private set; }
}
