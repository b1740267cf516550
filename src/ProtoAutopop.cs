/*
 * Describes one autopop dialog as protobuf-net data. Every field is optional, so a field absent
 * from the data keeps its default of 0, null or false. Each ProtoMember number is that field's tag
 * in the serialized data, so changing a number stops existing data from being read into that
 * field.
 */
using ProtoBuf;

/// <summary>
/// A dialog that pops up by itself for players who meet its conditions.
/// </summary>
[ProtoContract]
[ProtoDerivedFromData(231, typeof(ProtoData))]
public class ProtoAutopop : ProtoData
{
	[ProtoMember(2, IsRequired = false)]
	public int priority { get; set; }

	[ProtoMember(3, IsRequired = false)]
	public string experimentName { get; set; }

	/// <summary>
	/// A list absent from the data leaves variants null, not empty.
	/// </summary>
	[ProtoMember(4, IsRequired = false)]
	public int[] variants { get; set; }

	[ProtoMember(5, IsRequired = false)]
	public int minLevel { get; set; }

	[ProtoMember(6, IsRequired = false)]
	public int maxLevel { get; set; }

	[ProtoMember(7, IsRequired = false)]
	public int cooldownSeconds { get; set; }

	[ProtoMember(8, IsRequired = false)]
	public int maxViews { get; set; }

	[ProtoMember(9, IsRequired = false)]
	public ProtoExpression customRequirements { get; set; }

	[ProtoMember(10, IsRequired = false)]
	public string prefabName { get; set; }

	[ProtoMember(11, IsRequired = false)]
	public string[] showParams { get; set; }

	[ProtoMember(12, IsRequired = false)]
	public bool customShow { get; set; }

	[ProtoMember(13, IsRequired = false)]
	public string customShowClass { get; set; }

	[ProtoMember(14, IsRequired = false)]
	public bool isOnlineOnly { get; set; }

	[ProtoMember(15, IsRequired = false)]
	public string DLCBundleAndVersion { get; set; }
}
