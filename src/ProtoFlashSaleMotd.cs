/*
 * Pairs an in-app purchase id with an original and a sale price; protobuf-net serializes these
 * public fields just as it does properties.
 */
using ProtoBuf;

[ProtoDerivedFromData(217, typeof(ProtoData))]
[ProtoContract]
public class ProtoFlashSaleMotd : ProtoData
{
    [ProtoMember(2, IsRequired = false)]
    public string inAppPurchaseId;

    [ProtoMember(3, IsRequired = false)]
    public float originalPrice;

    [ProtoMember(4, IsRequired = false)]
    public float salePrice;
}
