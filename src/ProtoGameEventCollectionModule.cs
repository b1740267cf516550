/*
 * Extends the base event module with collection settings: item and icon names, hatch screen and
 * hatch item prefabs, card prefabs, and loot table ids for hatching and the jackpot.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract][ProtoDerivedFromData(266, typeof(ProtoGameEventModule))]
public class ProtoGameEventCollectionModule : ProtoGameEventModule
{
	/// <summary>
	/// Tags start at 100, clear of the base module's tags 1 to 18.
	/// </summary>
	[ProtoMember(100, IsRequired = false)]
	public string collectionItems{get;set;}

	[ProtoMember(101, IsRequired = false)]
	public string defaultProgressIconName{get;set;}

	[ProtoMember(102, IsRequired = false)]
	public string hatchScreenPrefab{get;set;}

	[ProtoMember(103, IsRequired = false)]
	public string hatchItemPrefab{get;set;}

	[ProtoMember(104, IsRequired = false)]
	public string hatchLootTableId{get;set;}

	[ProtoMember(105, IsRequired = false)]
	public string collectionItemCardPrefab{get;set;}

	[ProtoMember(106, IsRequired = false)]
	public string collectionIngredientCardPrefab{get;set;}

	[ProtoMember(107, IsRequired = false)]
	public string jackpotLootTableId{get;set;}
}
