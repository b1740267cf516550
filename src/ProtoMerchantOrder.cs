/*
 * Protobuf-net record of a merchant order: ids, a level range, a loot table id and its offers.
 */
using ProtoBuf;

[ProtoContract]
public class ProtoMerchantOrder
{
    /// <summary>
    /// Protobuf-net runs this constructor before it fills the members, so an order with no offers
    /// on the wire keeps an empty array instead of null.
    /// </summary>
    public ProtoMerchantOrder()
    {
        offers = new ProtoMerchantOffer[0];
    }

    [ProtoMember(1, IsRequired = false)]
    public string id { get; set; }

    [ProtoMember(2, IsRequired = false)]
    public string merchantId { get; set; }

    [ProtoMember(3, IsRequired = false)]
    public int minLevel { get; set; }

    [ProtoMember(4, IsRequired = false)]
    public int maxLevel { get; set; }

    [ProtoMember(5, IsRequired = false)]
    public string lootTableId { get; set; }

    [ProtoMember(6, IsRequired = false)]
    public ProtoMerchantOffer[] offers { get; set; }
};
