/*
 * Protobuf-net message holding one optional string, objtype, under tag 2.
 */
using ProtoBuf;

[ProtoDerivedFromData(223, typeof(ProtoData))]
[ProtoContract]
public class ProtoFacebookObject : ProtoData
{
    public ProtoFacebookObject()
    {
    }

    [ProtoMember(2, IsRequired = false)]
    public string objtype { get; set; }
}
