using ProtoBuf;

/// <summary>
/// An item the player can hold: its price in premium currency and what it sells for.
/// </summary>
[ProtoContract]
[ProtoDerivedFromData(200, typeof(ProtoData))]
public class ProtoInventoryItem : ProtoData
{
	[ProtoMember(2, IsRequired = false)]
	public int hardCashPrice { get; set; }

	[ProtoMember(3, IsRequired = false)]
	public int sellPrice { get; set; }
}
