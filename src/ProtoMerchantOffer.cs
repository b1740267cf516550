using ProtoBuf;

/// <summary>
/// One offer of a merchant's order; the data gives it no fields that the game reads.
/// </summary>
[ProtoContract]
public class ProtoMerchantOffer
{
}
