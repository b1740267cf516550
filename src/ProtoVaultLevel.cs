/*
 * Vault level record: the level number, the total item count and upgrade costs as
 * string-and-amount pairs.
 */
using ProtoBuf;
using System.Collections.Generic;

[ProtoDerivedFromData(211, typeof(ProtoData))]
[ProtoContract]
public class ProtoVaultLevel : ProtoData
{
    /// <summary>
    /// IsRequired = true makes protobuf-net write level and totalItems even when they are zero.
    /// </summary>
    [ProtoMember(2, IsRequired = true)]
    public int level { get; set; }

    [ProtoMember(3, IsRequired = true)]
    public int totalItems { get; set; }

    [ProtoMember(4, IsRequired = false)]
    public KeyValuePair<string, int>[] upgradeCosts { get; set; }
};
