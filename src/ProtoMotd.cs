using ProtoBuf;

/// <summary>
/// A message of the day of the data: the card (prefab) the game shows at its start while the
/// holiday clock is within the message's time.
/// </summary>
[ProtoContract]
[ProtoDerivedFromData(207, typeof(ProtoData))]
public class ProtoMotd : ProtoData
{
	[ProtoMember(2, IsRequired = false)]
	public string prefabName { get; set; }

	[ProtoMember(3, IsRequired = false)]
	public long startTimestamp { get; set; }

	[ProtoMember(4, IsRequired = false)]
	public long endTimestamp { get; set; }
}
