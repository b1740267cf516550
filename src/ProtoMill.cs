using ProtoBuf;

/// <summary>
/// A mill of the land, one of a group of mills; the player's count of the group is the flag of
/// its groupName.
/// </summary>
[ProtoContract]
[ProtoDerivedFromData(205, typeof(ProtoData))]
public class ProtoMill : ProtoData, IProtoItem
{
	[ProtoMember(2, IsRequired = false)]
	public string icon { get; set; }

	[ProtoMember(3, IsRequired = false)]
	public string groupName { get; set; }
}
