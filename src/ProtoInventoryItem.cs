using System.Collections.Generic;
using ProtoBuf;
using Wellezo.Zdk.ZLocalization;

/// <summary>
/// An item the player can hold: its price in premium currency, what it sells for, and the loot
/// table it gives when opened. An item the market sells, or a recipe, has the costs of making it.
/// </summary>
[ProtoContract]
[ProtoDerivedFromData(200, typeof(ProtoData))]
public class ProtoInventoryItem : ProtoData, IProtoItem, IProtoMarketItem
{
	public ProtoInventoryItem()
	{
		purchaseCosts = new KeyValuePair<string, int>[0];
	}

	[ProtoMember(2, IsRequired = false)]
	public int hardCashPrice { get; set; }

	[ProtoMember(3, IsRequired = false)]
	public int sellPrice { get; set; }

	[ProtoMember(4, IsRequired = false)]
	public string lootTableId { get; set; }

	[ProtoMember(5, IsRequired = false)]
	public string icon { get; set; }

	/// <summary>
	/// The level at which the player may have the item.
	/// </summary>
	[ProtoMember(6, IsRequired = false)]
	public int levelUnlock { get; set; }

	[ProtoMember(7, IsRequired = false)]
	public KeyValuePair<string, int>[] purchaseCosts { get; set; }

	[ProtoMember(8, IsRequired = false)]
	public ProtoExpression visibleExpression { get; set; }

	[ProtoMember(9, IsRequired = false)]
	public ProtoExpression buyableExpression { get; set; }

	/// <summary>
	/// The group of items the item belongs to (the fragments of one story window share one).
	/// </summary>
	[ProtoMember(10, IsRequired = false)]
	public string groupName { get; set; }

	public string marketIcon
	{
		get { return icon; }
	}

	/// <summary>
	/// What the player reads about the item beyond its name.
	/// </summary>
	public string GetHintText()
	{
		return ZLoc.T("Items", id + "_hint");
	}
}
