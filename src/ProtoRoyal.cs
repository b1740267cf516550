using System.Collections.Generic;
using ProtoBuf;

/// <summary>
/// A royal: a hero the player may add to the castle, which the market shows and sells when its
/// expressions let it.
/// </summary>
[ProtoContract]
[ProtoDerivedFromData(206, typeof(ProtoData))]
public class ProtoRoyal : ProtoData, IProtoItem, IProtoMarketItem
{
	public ProtoRoyal()
	{
		purchaseCosts = new KeyValuePair<string, int>[0];
	}

	[ProtoMember(2, IsRequired = false)]
	public string icon { get; set; }

	[ProtoMember(3, IsRequired = false)]
	public string hero { get; set; }

	[ProtoMember(4, IsRequired = false)]
	public ProtoExpression visibleExpression { get; set; }

	[ProtoMember(5, IsRequired = false)]
	public ProtoExpression buyableExpression { get; set; }

	[ProtoMember(6, IsRequired = false)]
	public KeyValuePair<string, int>[] purchaseCosts { get; set; }

	[ProtoMember(7, IsRequired = false)]
	public int sellPrice { get; set; }

	public string marketIcon
	{
		get { return icon; }
	}
}
