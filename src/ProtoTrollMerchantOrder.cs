/*
 * Adds cost and reward maps, a state string and an end time to merchant orders, on tags 7–10 after
 * the base class's tags 1–6.
 */
using ProtoBuf;
using System.Collections.Generic;

[ProtoContract]
public class ProtoTrollMerchantOrder : ProtoMerchantOrder
{
    /// <summary>
    /// Both maps start empty, as offers does in base(), so orders deserialized without them are not
    /// null.
    /// </summary>
    public ProtoTrollMerchantOrder()
        : base()
    {
        cost = new Dictionary<string, int>();
        reward = new Dictionary<string, int>();
    }

    [ProtoMember(7, IsRequired = false)]
    public Dictionary<string, int> cost { get; set; }

    [ProtoMember(8, IsRequired = false)]
    public Dictionary<string, int> reward { get; set; }

    [ProtoMember(9, IsRequired = false)]
    public string state { get; set; }

    [ProtoMember(10, IsRequired = false)]
    public long endtime { get; set; }
};
