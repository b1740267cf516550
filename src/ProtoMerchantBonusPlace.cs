/*
 * Holds one place name for ProtoMerchantBonus.places.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract][ProtoDerivedFromData(265)]
public class ProtoMerchantBonusPlace : ProtoData
{
	[ProtoMember(2, IsRequired = false)]
	public string place{ get; set; }
}
