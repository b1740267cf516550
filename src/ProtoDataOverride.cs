/*
 * Protobuf-net record that holds an experiment name, override values, an object id and a field
 * index, all as strings, and is marked as derived tag 215 of ProtoData.
 */
using ProtoBuf;

[ProtoDerivedFromData(215, typeof(ProtoData))]
[ProtoContract]
public class ProtoDataOverride : ProtoData
{
    [ProtoMember(2, IsRequired = false)]
    public string experimentName { get; set; }

    [ProtoMember(3, IsRequired = false)]
    public string overrideValues { get; set; }

    [ProtoMember(4, IsRequired = false)]
    public string protoObjectId { get; set; }

    [ProtoMember(5, IsRequired = false)]
    public string overrideFieldIndex { get; set; }
};
