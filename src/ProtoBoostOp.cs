/*
 * Protobuf-net message describing one boost operation on an item: a type and an action, plus one
 * float, one int, one string and one long parameter that this class neither reads nor checks.
 */
using ProtoBuf;

[ProtoContract]
[ProtoDerivedFromData(241, typeof(ProtoData))]
public class ProtoBoostOp : ProtoData
{
    public ProtoBoostOp()
    {
    }

    [ProtoMember(2, IsRequired = false)]
    public string itemId { get; set; }

    [ProtoMember(3, IsRequired = false)]
    public BoostOpType type { get; set; }

    [ProtoMember(4, IsRequired = false)]
    public BoostOpAction action { get; set; }

    [ProtoMember(5, IsRequired = false)]
    public float fParam { get; set; }

    [ProtoMember(6, IsRequired = false)]
    public int iParam { get; set; }

    [ProtoMember(7, IsRequired = false)]
    public string sParam { get; set; }

    [ProtoMember(8, IsRequired = false)]
    public long lParam { get; set; }
}
