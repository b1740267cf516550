/*
 * Protobuf-net message describing a downloadable bundle, with optional experiment fields and a
 * requirements expression, plus four required fields that feed a conversion to SVBundle.
 */
using ProtoBuf;

[ProtoContract]
[ProtoDerivedFromData(232, typeof(ProtoData))]
public class ProtoDLCBundleData : ProtoData
{
    public ProtoDLCBundleData()
    {
        experimentName = string.Empty;
        experimentVariants = string.Empty;
        requirementsExpression = null;
    }

    [ProtoMember(2, IsRequired = false)]
    public string experimentName { get; set; }

    [ProtoMember(3, IsRequired = false)]
    public string experimentVariants { get; set; }

    [ProtoMember(4, IsRequired = false)]
    public ProtoExpression requirementsExpression { get; set; }

    /// <summary>
    /// IsRequired true makes protobuf-net write these four fields even when they hold defaults such
    /// as 0 or false.
    /// </summary>
    [ProtoMember(5, IsRequired = true)]
    public string bundleName { get; set; }

    [ProtoMember(6, IsRequired = true)]
    public DLCBundleLocation location { get; set; }

    [ProtoMember(7, IsRequired = true)]
    public bool isRequired { get; set; }

    [ProtoMember(8, IsRequired = true)]
    public int version { get; set; }

    public static SVBundle ToSVBundle(ProtoDLCBundleData protoBundle)
    {
        // The third SVBundle argument is always the literal 0; a null protoBundle throws a
        // NullReferenceException here.
        return new SVBundle(protoBundle.bundleName, protoBundle.isRequired, 0, protoBundle.version);
    }

    public SVBundle ToSVBundle()
    {
        return ToSVBundle(this);
    }

    public bool isActive
    {
        // True only for DLCBundleLocation.DLC; every other location reads as inactive.
        get { return location == DLCBundleLocation.DLC; }
    }
}
