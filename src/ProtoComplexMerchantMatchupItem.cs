/*
 * An item id with a count and a difficulty, listed in ProtoComplexMerchant.matchupItems; absent
 * fields keep their defaults.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract][ProtoDerivedFromData(268)]
public class ProtoComplexMerchantMatchupItem : ProtoData
{
	[ProtoMember(2, IsRequired = false)]
	public string item {get;set;}

	[ProtoMember(3, IsRequired = false)]
	public int count {get;set;}

	[ProtoMember(4, IsRequired = false)]
	public ComplexMerchantItemDifficulty difficulty {get;set;}
}
