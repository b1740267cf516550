using ProtoBuf;

/// <summary>
/// A boost: the operations it applies, what it grants at first and where it comes from.
/// </summary>
[ProtoContract]
[ProtoDerivedFromData(242, typeof(ProtoData))]
public class ProtoBoost : ProtoData
{
	[ProtoMember(2, IsRequired = false)]
	public ProtoBoostOp[] ops { get; set; }

	[ProtoMember(3, IsRequired = false)]
	public int initialGrant { get; set; }

	[ProtoMember(4, IsRequired = false)]
	public BoostSource source { get; set; }
}
