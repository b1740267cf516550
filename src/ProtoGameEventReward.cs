/*
 * A reward entry with a loot table id, a reward item and a flag marking it as mysterious.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract][ProtoDerivedFromData(252)]
public class ProtoGameEventReward : ProtoData
{
	[ProtoMember(2, IsRequired = false)]
	public string lootTableId{get;set;}

	[ProtoMember(3, IsRequired = false)]
	public string rewardItem{get;set;}

	[ProtoMember(4, IsRequired = false)]
	public bool isMysterious{get;set;}

}
