using ProtoBuf;
using System.Collections.Generic;

/// <summary>
/// Tag 214 identifies this subtype; field tags are not contiguous, so new fields need unused
/// numbers.
/// </summary>
[ProtoDerivedFromDataAttribute(214, typeof(ProtoData))]
[ProtoContract]
public class ProtoInAppPurchase : ProtoData
{
    // Two types of InAppPurchase

    // Real world currency
    [ProtoMember(2, IsRequired = false)]
    public string itemCode { get; set; } // As returned by AppStore or GooglePlay

    // In game currency
    [ProtoMember(11, IsRequired = false)]
    public KeyValuePair<string, int>[] currencyAmounts { get; set; } // Array of inGameCurrencyIds and how much each will cost

    /* Needed for both */
    [ProtoMember(9, IsRequired = false)]
    public string icon { get; set; }

    /// <summary>
    /// Controls whether this purchase is listed in the store.
    /// </summary>
    [ProtoMember(10, IsRequired = false)]
    public bool showToUser { get; set; } // Is this to be shown to the user in the store

    /// <summary>
    /// An int, so only whole percentages are stored.
    /// </summary>
    [ProtoMember(12, IsRequired = false)]
    public int percentOff { get; set; } // The percentage that this In-App Purchase is off

    /// <summary>
    /// Value in dollars of the IAP.
    /// </summary>
    [ProtoMember(21, IsRequired = false)]
    public int value { get; set; }
};
