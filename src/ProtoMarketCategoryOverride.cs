/*
 * Maps a market item id to a new category name; both strings read as null when absent.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract][ProtoDerivedFromData(262)]
public class ProtoMarketCategoryOverride : ProtoData
{
	[ProtoMember(2, IsRequired = false)]
	public string marketItemId{ get; set; }

	[ProtoMember(3, IsRequired = false)]
	public string newCategory{ get; set; }
}
