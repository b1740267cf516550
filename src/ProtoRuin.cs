using ProtoBuf;

/// <summary>
/// A ruin of the land that heroes explore, with its icon.
/// </summary>
[ProtoContract]
[ProtoDerivedFromData(213, typeof(ProtoData))]
public class ProtoRuin : ProtoData
{
	[ProtoMember(2, IsRequired = false)]
	public string icon { get; set; }
}
