/*
 * An item id with a tend value and two loot table ids, one for tending and one for finishing,
 * nested in ProtoMultiTend.items.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract][ProtoDerivedFromData(259)]
public class ProtoMultiTendItem : ProtoData
{
	[ProtoMember(2, IsRequired = false)]
	public string itemId{get;set;}

	[ProtoMember(3, IsRequired = false)]
	public int tendValue{get;set;}

	[ProtoMember(4, IsRequired = false)]
	public string tendLootTableId{get;set;}

	[ProtoMember(5, IsRequired = false)]
	public string finishLootTableId{get;set;}
}
