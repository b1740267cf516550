/*
 * A multi-tend record exposed through the item, market item and prefab interfaces. It carries
 * icons and prefab, purchase costs, market visibility and buy rules, group limits, build and sell
 * values, text, and the multi-tend data itself: a finish behavior, a tend limit, an expiration
 * duration, a crown buyout, and nested items, stages and evolutions.
 */
using UnityEngine;
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract][ProtoDerivedFromData(258)]
public class ProtoMultiTend : ProtoData, IProtoMarketItem, IProtoItem, IProtoPrefab
{
	[ProtoMember(2, IsRequired = false)]
	public string icon{ get; set; }

	[ProtoMember(3, IsRequired = false)]
	public string prefab{ get; set; }

	[ProtoMember(4, IsRequired = false)]
	public string marketIcon{ get; set; }

	/// <summary>
	/// Each cost is a string and int pair; the array reads as null, not empty, when the data has no
	/// entries.
	/// </summary>
	[ProtoMember(5, IsRequired = false)]
	public KeyValuePair<string, int>[] purchaseCosts{ get; set; }

	/// <summary>
	/// Tags jump from 5 to 11; fields are matched by these numbers, so the gap does not affect
	/// reading.
	/// </summary>
	[ProtoMember(11, IsRequired = false)]
	public int levelUnlock{ get; set; }

	[ProtoMember(12, IsRequired = false)]
	public bool showInSpecial{ get; set; }

	[ProtoMember(13, IsRequired = false)]
	public bool showInMarket{ get; set; }

	[ProtoMember(14, IsRequired = false)]
	public int marketPriority{ get; set; }

	[ProtoMember(15, IsRequired = false)]
	public int maxInstances{ get; set; }

	[ProtoMember(16, IsRequired = false)]
	public ProtoExpression visibleExpression{ get; set; }

	[ProtoMember(17, IsRequired = false)]
	public ProtoExpression buyableExpression{ get; set; }

	[ProtoMember(18, IsRequired = false)]
	public string groupName{ get; set; }

	[ProtoMember(19, IsRequired = false)]
	public int groupLimit{ get; set; }

	[ProtoMember(20, IsRequired = false)]
	public string buildItem{ get; set; }

	[ProtoMember(21, IsRequired = false)]
	public int buildAmount{ get; set; }

	[ProtoMember(22, IsRequired = false)]
	public int sellPrice{ get; set; }

	[ProtoMember(23, IsRequired = false)]
	public bool suppressAvailabilityAlert{ get; set; }

	[ProtoMember(24, IsRequired = false)]
	public bool holiday{ get; set; }

	[ProtoMember(25, IsRequired = false)]
	public string name{ get; set; }

	[ProtoMember(26, IsRequired = false)]
	public string description{ get; set; }

	/// <summary>
	/// Stored as the enum's underlying integer, so changing MultiTendBehaviorOnFinish's numeric
	/// values changes how existing data is read.
	/// </summary>
	[ProtoMember(27, IsRequired = false)]
	public MultiTendBehaviorOnFinish behaviorOnFinish{ get; set; }

	[ProtoMember(28, IsRequired = false)]
	public int maxTends{ get; set; }

	[ProtoMember(29, IsRequired = false)]
	public string questCategoryName{ get; set; }

	[ProtoMember(30, IsRequired = false)]
	public long ExpirationDuration{ get; set; }

	[ProtoMember(31, IsRequired = false)]
	public int FailedCrownBuyout{ get; set; }

	/// <summary>
	/// Each of the three nested arrays below holds ProtoData records with their own tags starting
	/// at 2.
	/// </summary>
	[ProtoMember(32, IsRequired = false)]
	public ProtoMultiTendItem[] items{ get; set; }

	[ProtoMember(33, IsRequired = false)]
	public ProtoMultiTendStage[] stages{ get; set; }

	[ProtoMember(34, IsRequired = false)]
	public ProtoMultiTendEvolve[] evolutions{ get; set; }
}
