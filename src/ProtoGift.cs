/*
 * Protobuf-net message of gift settings: storage, giftMaxDoobers and lifetime caps, expiration
 * hours, send cooldown, inbox text and whether the gift can be thanked.
 */
using ProtoBuf;

[ProtoContract]
[ProtoDerivedFromData(243, typeof(ProtoData))]
public class ProtoGift : ProtoData
{
    public ProtoGift()
    {
    }

    [ProtoMember(2, IsRequired = false)]
    public int giftMaxStorage { get; set; }

    [ProtoMember(4, IsRequired = false)]
    public int giftMaxDoobers { get; set; }

    [ProtoMember(5, IsRequired = false)]
    public int giftLifetimeLimit { get; set; }

    /// <summary>
    /// Tag numbers, not declaration order, identify fields on the wire, so tag 3 sitting after tag
    /// 5 changes nothing.
    /// </summary>
    [ProtoMember(3, IsRequired = false)]
    public int giftExpirationHours { get; set; }

    [ProtoMember(6, IsRequired = false)]
    public int giftSendCooldown { get; set; }

    [ProtoMember(7, IsRequired = false)]
    public string giftInboxDesc { get; set; }

    [ProtoMember(8, IsRequired = false)]
    public bool isThankable { get; set; }
}
