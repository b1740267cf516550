using ProtoBuf;

// add AOE specific variables for Totem class
[ProtoContract]
[ProtoDerivedFromData(244, typeof(ProtoData))]
public class ProtoAOETotem : ProtoData
{
    public ProtoAOETotem()
    {
    }

    /// <summary>
    /// Every totem setting is optional; a missing value reads as zero, false or null.
    /// </summary>
    [ProtoMember(2, IsRequired = false)]
    public float totemRadius { get; set; }          // outer radius of effect

    [ProtoMember(3, IsRequired = false)]
    public int totemCoolDownMinutes { get; set; }   // how often it can be used

    /// <summary>
    /// A value of zero here gives nothing to convert crowns into minutes, so any code that divides
    /// by it must deal with zero.
    /// </summary>
    [ProtoMember(4, IsRequired = false)]
    public int totemMinutesPerCrown { get; set; }   // crown donation translation

    [ProtoMember(5, IsRequired = false)]
    public string totemType { get; set; }           // helper for visualization

    [ProtoMember(6, IsRequired = false)]
    public int totemIParam { get; set; }            // int param to pass helper functions

    [ProtoMember(7, IsRequired = false)]
    public float totemFParam { get; set; }          // float param to pass helper funcitons

    [ProtoMember(8, IsRequired = false)]
    public string totemLootTableId { get; set; }    // loot table for sparks

    [ProtoMember(9, IsRequired = false)]
    public bool totemIsSellable { get; set; }       // does it give coins for sale?
}
