/*
 * Per-level matchup settings: integer weights for easy, medium and hard difficulty plus a
 * fractional plus amount. Any field missing from the data reads as zero.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract][ProtoDerivedFromData(269)]
public class ProtoComplexMerchantMatchupLevel : ProtoData
{
	[ProtoMember(2, IsRequired = false)]
	public int level {get;set;}

	[ProtoMember(3, IsRequired = false)]
	public int easyWeight {get;set;}

	[ProtoMember(4, IsRequired = false)]
	public int mediumWeight {get;set;}

	[ProtoMember(5, IsRequired = false)]
	public int hardWeight {get;set;}

	[ProtoMember(6, IsRequired = false)]
	public float plusAmount {get;set;}
}
