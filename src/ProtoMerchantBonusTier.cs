using UnityEngine;
using ProtoBuf;

/// <summary>
/// A bonus tier number with its loot table id and meter length, nested in ProtoMerchantBonus.tiers.
/// </summary>
[ProtoContract][ProtoDerivedFromData(264)]
public class ProtoMerchantBonusTier : ProtoData
{
    [ProtoMember(2, IsRequired = false)]
    public int tier{ get; set; }

    [ProtoMember(3, IsRequired = false)]
    public string lootTableId{ get; set; }

	[ProtoMember(4, IsRequired = false)]
	public int meterLength{ get; set; }
}
