using ProtoBuf;

/// <summary>
/// An entity of the land that grows for waitTime seconds and is then harvested, by a tap, for
/// harvestAmount of harvestItem.
/// </summary>
[ProtoContract]
[ProtoDerivedFromData(272, typeof(ProtoData))]
public class ProtoHarvestable : ProtoData, IProtoWaitStage
{
	[ProtoMember(2, IsRequired = false)]
	public int waitTime { get; set; }

	[ProtoMember(3, IsRequired = false)]
	public string harvestItem { get; set; }

	[ProtoMember(4, IsRequired = false)]
	public int harvestAmount { get; set; }
}
