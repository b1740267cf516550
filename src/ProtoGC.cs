/*
 * Groups item entries, staged tiers and a prefab name; items and tiers are public fields, which
 * protobuf-net serializes like properties.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract][ProtoDerivedFromData(257)]
public class ProtoGC : ProtoData, IProtoPrefab
{
	[ProtoMember(2, IsRequired = false)]
	public ProtoGCItem[] items;
	
	[ProtoMember(3, IsRequired = false)]
	public ProtoGCTier[] tiers;
	
	[ProtoMember(4, IsRequired = false)]
	public string prefab{get;set;}
}
