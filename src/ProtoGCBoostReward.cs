/*
 * A boost id and percentage tied to a stage number, nested in ProtoGCTier.boostRewards.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract][ProtoDerivedFromData(254)]
public class ProtoGCBoostReward : ProtoData
{
	[ProtoMember(2, IsRequired = false)]
	public int stage{get;set;}
	
	[ProtoMember(3, IsRequired = false)]
	public string boostId{get;set;}
	
	[ProtoMember(4, IsRequired = false)]
	public float percentage{get;set;}
	
}
