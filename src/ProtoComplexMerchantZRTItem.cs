/*
 * An item id and a count listed in ProtoComplexMerchant.zrtItems.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract][ProtoDerivedFromData(270)]
public class ProtoComplexMerchantZRTItem : ProtoData
{
	[ProtoMember(2, IsRequired = false)]
	public string item {get;set;}

	[ProtoMember(3, IsRequired = false)]
	public int count {get;set;}
}
