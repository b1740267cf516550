/*
 * Protobuf-net record that derives from ProtoData and adds one integer default value.
 */
using ProtoBuf;

[ProtoContract]
[ProtoDerivedFromData(212, typeof(ProtoData))]
public class ProtoExperiment : ProtoData
{
    [ProtoMember(2, IsRequired = false)]
    public int defaultValue { get; set; }
}
