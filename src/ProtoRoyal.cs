using ProtoBuf;

/// <summary>
/// A royal: a hero the player may add to the castle, when its expression lets the player see it.
/// </summary>
[ProtoContract]
[ProtoDerivedFromData(206, typeof(ProtoData))]
public class ProtoRoyal : ProtoData, IProtoItem
{
	[ProtoMember(2, IsRequired = false)]
	public string icon { get; set; }

	[ProtoMember(3, IsRequired = false)]
	public string hero { get; set; }

	[ProtoMember(4, IsRequired = false)]
	public ProtoExpression visibleExpression { get; set; }
}
