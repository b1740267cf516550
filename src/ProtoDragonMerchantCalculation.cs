/*
 * Holds the dragon merchant's tuning as protobuf-net data: three order lengths as nested messages
 * plus modifiers and win and loss counts. Each field is optional and is read by its field tag.
 */
using ProtoBuf;

/// <summary>
/// The numbers the dragon merchant's orders are worked out from.
/// </summary>
[ProtoContract]
[ProtoDerivedFromData(230, typeof(ProtoData))]
public class ProtoDragonMerchantCalculation : ProtoData
{
	/// <summary>
	/// An order length absent from the data stays null.
	/// </summary>
	[ProtoMember(2, IsRequired = false)]
	public DragonMerchantOrderLength ItemBuildLengthOne { get; set; }

	[ProtoMember(3, IsRequired = false)]
	public DragonMerchantOrderLength ItemBuildLengthTwo { get; set; }

	[ProtoMember(4, IsRequired = false)]
	public DragonMerchantOrderLength ItemBuildLengthThree { get; set; }

	[ProtoMember(5, IsRequired = false)]
	public float HourWorkModifier { get; set; }

	[ProtoMember(6, IsRequired = false)]
	public int LossesToMoveDown { get; set; }

	[ProtoMember(7, IsRequired = false)]
	public int WinsToMoveUp { get; set; }

	[ProtoMember(8, IsRequired = false)]
	public float MaxVaultModifierPerCrate { get; set; }
}
