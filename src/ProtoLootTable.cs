using ProtoBuf;

/// <summary>
/// A loot table: the drops that always come, and those that come at a rate.
/// </summary>
[ProtoContract]
[ProtoDerivedFromData(201, typeof(ProtoData))]
public class ProtoLootTable : ProtoData
{
	public ProtoLootTable()
	{
		fixedDrops = new ProtoFixedLootInfo[0];
		randomDrops = new ProtoRandomLootInfo[0];
	}

	[ProtoMember(2, IsRequired = false)]
	public ProtoFixedLootInfo[] fixedDrops { get; set; }

	[ProtoMember(3, IsRequired = false)]
	public ProtoRandomLootInfo[] randomDrops { get; set; }
}
