/*
 * A stage entry with a percentage weight, loot table id, boost amount, minimum time weight and
 * nested boost rewards.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract][ProtoDerivedFromData(255)]
public class ProtoGCTier : ProtoData
{
	[ProtoMember(2, IsRequired = false)]
	public int stage{get;set;}
	
	[ProtoMember(3, IsRequired = false)]
	public float weightPercentage{get;set;}
	
	[ProtoMember(4, IsRequired = false)]
	public string lootTableId{get;set;}
	
	[ProtoMember(5, IsRequired = false)]
	public int wsBoostAmount{get;set;}
	
	/// <summary>
	/// Stored as a long, unlike the int timeWeightInSeconds on ProtoGCItem.
	/// </summary>
	[ProtoMember(6, IsRequired = false)]
	public long minTimeWeightInSeconds{get;set;}
	
	[ProtoMember(7, IsRequired = false)]
	public ProtoGCBoostReward[] boostRewards;
}
