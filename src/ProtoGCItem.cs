/*
 * An item id paired with a time weight given in seconds.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract][ProtoDerivedFromData(256)]
public class ProtoGCItem : ProtoData
{
	[ProtoMember(2, IsRequired = false)]
	public string itemId{get;set;}
	
	[ProtoMember(3, IsRequired = false)]
	public int timeWeightInSeconds{get;set;}
}
