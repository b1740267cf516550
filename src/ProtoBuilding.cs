/*
 * Protobuf-net messages for two prefab-based objects: a building with construction time,
 * acceleration cost, step count, construction loot, upgrade costs and unlock level, and a treasure
 * chest that only names a prefab and a loot table.
 */
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
[ProtoDerivedFromData(218, typeof(ProtoData))]
public class ProtoBuilding : ProtoData, IProtoMultiStageBuilding, IProtoPrefab
{
    public ProtoBuilding()
    {

    }

    [ProtoMember(2, IsRequired = false)]
    public string prefab { get; set; }

    [ProtoMember(3, IsRequired = false)]
    public int constructionTimeSeconds { get; set; }

    [ProtoMember(4, IsRequired = false)]
    public int constructionAccelerationCashCost { get; set; }

    [ProtoMember(5, IsRequired = false)]
    public int constructionSteps { get; set; }

    [ProtoMember(6, IsRequired = false)]
    public string constructionLoot { get; set; }

    /// <summary>
    /// Pairs of a string key and an int amount, written by protobuf-net as a repeated field; a null
    /// array is simply left out of the output.
    /// </summary>
    [ProtoMember(7, IsRequired = false)]
    public KeyValuePair<string, int>[] upgradeCosts { get; set; }

    [ProtoMember(8, IsRequired = false)]
    public int levelUnlock { get; set; }
}

[ProtoDerivedFromData(219, typeof(ProtoData))]
[ProtoContract]
public class ProtoTreasureChest : ProtoData, IProtoPrefab
{
    public ProtoTreasureChest()
    {

    }

    [ProtoMember(2, IsRequired = false)]
    public string prefab { get; set; }

    [ProtoMember(3, IsRequired = false)]
    public string lootTableId { get; set; }
}
