using System.Globalization;
using ProtoBuf;

/// <summary>
/// A named setting of the game's data. Its value is kept as text and read as the type the caller
/// casts it to.
/// </summary>
[ProtoContract]
[ProtoDerivedFromData(209, typeof(ProtoData))]
public class ProtoSetting : ProtoData
{
	[ProtoMember(2, IsRequired = false)]
	public string value { get; set; }

	/// <summary>
	/// A setting the data does not hold reads as null.
	/// </summary>
	public static explicit operator string(ProtoSetting setting)
	{
		return setting == null ? null : setting.value;
	}

	public static explicit operator int(ProtoSetting setting)
	{
		return int.Parse(setting.value, CultureInfo.InvariantCulture);
	}

	public static explicit operator float(ProtoSetting setting)
	{
		return float.Parse(setting.value, CultureInfo.InvariantCulture);
	}
}
