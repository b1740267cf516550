using ProtoBuf;
using Wellezo.Zdk.ZLocalization;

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
	/// The item's name as the player reads it, for count of it.
	/// </summary>
	public string GetItemNameToken(int count)
	{
		return ZLoc.T2("Items", id, "count", count);
	}
}
