using ProtoBuf;

/// <summary>
/// A piece of land the player can add, at its place (x, y) in the grid of expansions.
/// </summary>
[ProtoContract]
[ProtoDerivedFromData(210, typeof(ProtoData))]
public class ProtoLandExpansion : ProtoData
{
	[ProtoMember(2, IsRequired = false)]
	public int x { get; set; }

	[ProtoMember(3, IsRequired = false)]
	public int y { get; set; }
}
