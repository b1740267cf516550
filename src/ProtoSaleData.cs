/*
 * Protobuf-net message of a required variant number and three discount values, kept as public
 * fields rather than properties.
 */
using ProtoBuf;

[ProtoContract]
[ProtoDerivedFromData(236, typeof(ProtoData))]
public class ProtoSaleData : ProtoData
{
    [ProtoMember(2, IsRequired = true)]
    public int Variant;
    [ProtoMember(3, IsRequired = false)]
    public int PayerDiscount;
    [ProtoMember(4, IsRequired = false)]
    public int NonPayerDiscount;
    [ProtoMember(5, IsRequired = false)]
    public int NonActivePayerDiscount;
}
