using ProtoBuf;

/// <summary>
/// A drop of a loot table that comes at its DropRate (0 to 1) on each roll; at 0 it only shows in
/// the UI. With a deckSize it follows a full DeckOfCards of that many cards instead: it comes
/// exactly once in each deckSize rolls, at a random one of them, and is reported at 1/deckSize.
/// </summary>
[ProtoContract]
[ProtoDerivedFromData(10, typeof(ProtoFixedLootInfo))]
public class ProtoRandomLootInfo : ProtoFixedLootInfo
{
	[ProtoMember(1, IsRequired = false)]
	public float DropRate { get; set; }

	[ProtoMember(2, IsRequired = false)]
	public int deckSize { get; set; }
}
