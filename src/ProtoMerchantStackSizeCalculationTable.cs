/*
 * Protobuf-net record of integer and float settings for one difficulty and merchant type, with
 * start sizes and increments for a minimum and a maximum.
 */
using ProtoBuf;

[ProtoDerivedFromDataAttribute(220, typeof(ProtoData))]
[ProtoContract]
public class ProtoMerchantStackSizeCalculationTable : ProtoData
{
    [ProtoMember(2, IsRequired = false)]
    public int difficulty { get; set; }

    [ProtoMember(3, IsRequired = false)]
    public int startMinSize { get; set; }

    [ProtoMember(4, IsRequired = false)]
    public int levelToMaxInc { get; set; }

    [ProtoMember(5, IsRequired = false)]
    public int levelToMinInc { get; set; }

    [ProtoMember(6, IsRequired = false)]
    public float minSizeInc { get; set; }

    /// <summary>
    /// Tags fix each member's wire identity, so startMaxSize keeps tag 7 even though it is declared
    /// apart from startMinSize; renumbering would break data already serialized.
    /// </summary>
    [ProtoMember(7, IsRequired = false)]
    public int startMaxSize { get; set; }

    [ProtoMember(8, IsRequired = false)]
    public float maxSizeInc { get; set; }

    [ProtoMember(9, IsRequired = false)]
    public string merchantType { get; set; }
};
