/*
 * Protobuf-net record of an obstacle: its name, a removal cost split into an amount and a type, a
 * removal time in seconds, a loot table id and a prefab; it also implements IProtoPrefab.
 */
using ProtoBuf;

[ProtoDerivedFromData(208, typeof(ProtoData))]
[ProtoContract]
public class ProtoObstacles : ProtoData, IProtoPrefab
{
    [ProtoMember(2, IsRequired = false)]
    public string name { get; set; }

    [ProtoMember(3, IsRequired = false)]
    public int costAmount { get; set; }

    [ProtoMember(4, IsRequired = false)]
    public string costType { get; set; }

    [ProtoMember(5, IsRequired = false)]
    public float removeDurationSeconds { get; set; }

    [ProtoMember(6, IsRequired = false)]
    public string lootTableId { get; set; }

    // Obstacle Data
    [ProtoMember(7, IsRequired = false)]
    public string prefab { get; set; }
};
