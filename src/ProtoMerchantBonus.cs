/*
 * Merchant bonus settings: expiration times for the bonus and for a velocity bonus, the velocity
 * bonus amount, and nested tier and place lists.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract][ProtoDerivedFromData(263)]
public class ProtoMerchantBonus : ProtoData
{
    [ProtoMember(2, IsRequired = false)]
    public long bonusExpirationTime{ get; set; }

	[ProtoMember(3, IsRequired = false)]
	public long velocityExpirationTime{ get; set; }

	/// <summary>
	/// A float, so fractional amounts are kept; it reads as 0 when absent.
	/// </summary>
	[ProtoMember(4, IsRequired = false)]
	public float velocityBonus{ get; set; }

    [ProtoMember(5, IsRequired = false)]
    public ProtoMerchantBonusTier[] tiers{ get; set; }

	[ProtoMember(6, IsRequired = false)]
	public ProtoMerchantBonusPlace[] places{ get; set; }
}
