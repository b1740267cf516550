using ProtoBuf;

/// <summary>
/// A collection event: it runs numberOfWeeks weeks of weekLengthSeconds from startTimestamp (the
/// holiday clock). Each week has its recipe (weeklyRecipes, an item whose purchaseCosts are the
/// ingredients) and its bonus (weeklyBonusItems, weeklyBonusAmount of it, won with the week's
/// first hatch). A hatch gives loot of hatchLootTable, each of the collectionItems once; with all
/// of them the player may have rewardName. Its building opens dialogPrefab; hero presents it.
/// </summary>
[ProtoContract]
[ProtoDerivedFromData(204, typeof(ProtoData))]
public class ProtoCollectionEventData : ProtoData
{
	[ProtoMember(2, IsRequired = false)]
	public long startTimestamp { get; set; }

	[ProtoMember(3, IsRequired = false)]
	public int numberOfWeeks { get; set; }

	[ProtoMember(4, IsRequired = false)]
	public int weekLengthSeconds { get; set; }

	[ProtoMember(5, IsRequired = false)]
	public string[] weeklyRecipes { get; set; }

	[ProtoMember(6, IsRequired = false)]
	public string[] weeklyBonusItems { get; set; }

	[ProtoMember(7, IsRequired = false)]
	public int weeklyBonusAmount { get; set; }

	[ProtoMember(8, IsRequired = false)]
	public string[] collectionItems { get; set; }

	[ProtoMember(9, IsRequired = false)]
	public string hatchLootTable { get; set; }

	[ProtoMember(10, IsRequired = false)]
	public string rewardName { get; set; }

	[ProtoMember(11, IsRequired = false)]
	public string dialogPrefab { get; set; }

	[ProtoMember(12, IsRequired = false)]
	public string hero { get; set; }
}
