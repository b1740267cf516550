/*
 * Protobuf-net message for a consumable item and its market listing, covering uses, duration,
 * board anchor, icon, priority, category, costs and two expressions for visibility and buyability.
 */
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
[ProtoDerivedFromData(245, typeof(ProtoData))]
public class ProtoConsumableItem : ProtoData, IProtoMarketItem
{
	public ProtoConsumableItem()
	{
        // Starts costs as an empty array, so an item whose data carries no costs reads as empty
        // rather than null.
        purchaseCosts = new KeyValuePair<string, int>[0];
	}
	
	[ProtoMember(2, IsRequired = false)]
	public string itemName { get; set; }
	
	[ProtoMember(3, IsRequired = false)]
	public int maxUses { get; set; }
	
	[ProtoMember(4, IsRequired = false)]
	public int durationSeconds { get; set; }
	
	[ProtoMember(5, IsRequired = false)]
	public string gameboardAnchorName { get; set; }
	
	[ProtoMember(6, IsRequired = false)]
	public bool useItemMarketSettings { get; set; }
	
	[ProtoMember(7, IsRequired = false)]
	public string marketIcon { get; set; }

    [ProtoMember(8, IsRequired = false)]
    public int levelUnlock { get; set; }

    [ProtoMember(9, IsRequired = false)]
    public int marketPriority { get; set; }

    [ProtoMember(10, IsRequired = false)]
    public KeyValuePair<string, int>[] purchaseCosts { get; set; }

    /// <summary>
    /// Both expressions are held as ProtoExpression objects; this class never evaluates them.
    /// </summary>
    [ProtoMember(11, IsRequired = false)]
    public ProtoExpression visibleExpression { get; set; }

    [ProtoMember(12, IsRequired = false)]
    public ProtoExpression buyableExpression { get; set; }

    [ProtoMember(13, IsRequired = false)]
    public bool showInMarket { get; set; }

    [ProtoMember(14, IsRequired = false)]
    public string marketCategory { get; set; }

    /// <summary>
    /// The properties from here down have no ProtoMember tag, so protobuf-net neither writes nor
    /// reads them; after deserialization they keep their defaults (false, 0 or null) until other
    /// code sets them.
    /// </summary>
    public bool showInSpecial { get; set; }

    public int maxInstances { get; set; }

    public string groupName { get; set; }

    public int groupLimit { get; set; }

    public string buildItem { get; set; }

    public int buildAmount { get; set; }

    public int sellPrice { get; set; }

    public bool suppressAvailabilityAlert { get; set; }

    public bool holiday { get; set; }
}
