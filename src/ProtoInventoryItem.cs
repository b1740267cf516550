using ProtoBuf;

/// <summary>
/// An item the player can hold: its price in premium currency, what it sells for, and the loot
/// table it gives when opened.
/// </summary>
[ProtoContract]
[ProtoDerivedFromData(200, typeof(ProtoData))]
public class ProtoInventoryItem : ProtoData
{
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
}
