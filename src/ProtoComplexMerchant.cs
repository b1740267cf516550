/*
 * Describes a merchant record read from the proto database: a prefab, cooldown times with crown
 * amounts for two item modes, the item lists for each mode, and per-level matchup weights.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract][ProtoDerivedFromData(267)]
public class ProtoComplexMerchant : ProtoData, IProtoPrefab
{
	/// <summary>
	/// Tag numbers, not member names or order, identify each field in the serialized data, so
	/// changing a number breaks reading existing data.
	/// </summary>
	[ProtoMember(2, IsRequired = false)]
	public string prefab {get;set;}

	[ProtoMember(3, IsRequired = false)]
	public int matchupCooldownTime {get;set;}

	[ProtoMember(4, IsRequired = false)]
	public int matchupCooldownCrownAmount {get;set;}

	[ProtoMember(5, IsRequired = false)]
	public int zrtCooldownTime {get;set;}

	[ProtoMember(6, IsRequired = false)]
	public int zrtCooldownCrownAmount {get;set;}

	[ProtoMember(7, IsRequired = false)]
	public ProtoComplexMerchantMatchupItem[] matchupItems {get;set;}

	[ProtoMember(8, IsRequired = false)]
	public ProtoComplexMerchantMatchupLevel[] matchupLevels {get;set;}

	[ProtoMember(9, IsRequired = false)]
	public ProtoComplexMerchantZRTItem[] zrtItems {get;set;}
}
