using System.Collections.Generic;
using ProtoBuf;

/// <summary>
/// A mill of the land, one of a group of mills of which the player may win groupLimit; the
/// player's count of the group is the flag of its groupName. The market shows it when its
/// expressions let it. A tap collects what it makes: harvestAmount of harvestItem.
/// </summary>
[ProtoContract]
[ProtoDerivedFromData(205, typeof(ProtoData))]
public class ProtoMill : ProtoData, IProtoItem, IProtoMarketItem
{
	public ProtoMill()
	{
		purchaseCosts = new KeyValuePair<string, int>[0];
	}

	[ProtoMember(2, IsRequired = false)]
	public string icon { get; set; }

	[ProtoMember(3, IsRequired = false)]
	public string groupName { get; set; }

	[ProtoMember(4, IsRequired = false)]
	public int groupLimit { get; set; }

	[ProtoMember(5, IsRequired = false)]
	public KeyValuePair<string, int>[] purchaseCosts { get; set; }

	[ProtoMember(6, IsRequired = false)]
	public int sellPrice { get; set; }

	[ProtoMember(7, IsRequired = false)]
	public ProtoExpression visibleExpression { get; set; }

	[ProtoMember(8, IsRequired = false)]
	public ProtoExpression buyableExpression { get; set; }

	[ProtoMember(9, IsRequired = false)]
	public string harvestItem { get; set; }

	[ProtoMember(10, IsRequired = false)]
	public int harvestAmount { get; set; }

	public string marketIcon
	{
		get { return icon; }
	}
}
