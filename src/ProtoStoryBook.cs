/*
 * Protobuf-net message for a story book: icon, base prefab, shape, fragment list, loot table,
 * unlock level, visibility and unlock expressions, start and end timestamps, early-access item and
 * loot, and reset quests.
 */
using ProtoBuf;

[ProtoContract]
[ProtoDerivedFromData(238, typeof(ProtoData))]
public class ProtoStoryBook : ProtoData
{
    public ProtoStoryBook()
    {
        // Empty array, so a book with no fragments in its data reads as empty rather than null.
        fragments = new ProtoStoryBookFragment[0];
    }

    [ProtoMember(2, IsRequired = false)]
    public string icon { get; set; }

    [ProtoMember(3, IsRequired = false)]
    public string basePrefab { get; set; }

    [ProtoMember(4, IsRequired = false)]
    public string shape { get; set; }

    /// <summary>
    /// A public field rather than a property, but protobuf-net serializes it the same way under tag
    /// 5.
    /// </summary>
    [ProtoMember(5, IsRequired = false)]
    public ProtoStoryBookFragment[] fragments;

    [ProtoMember(6, IsRequired = false)]
    public string lootTableId { get; set; }

    [ProtoMember(7, IsRequired = false)]
    public int levelUnlock { get; set; }

    [ProtoMember(8, IsRequired = false)]
    public ProtoExpression visibleExpression { get; set; }

    [ProtoMember(9, IsRequired = false)]
    public ProtoExpression unlockedExpression { get; set; }

    [ProtoMember(10, IsRequired = false)]
    public long startTimestamp { get; set; }

    [ProtoMember(11, IsRequired = false)]
    public long endTimestamp { get; set; }

    [ProtoMember(12, IsRequired = false)]
    public string earlyAccessItem { get; set; }

    [ProtoMember(13, IsRequired = false)]
    public string earlyAccessLootTableId { get; set; }

    [ProtoMember(14, IsRequired = false)]
    public string rootQuestsForReset { get; set; }
}
