/*
 * Protobuf-net message for one story book fragment; the constructor fills most strings with empty
 * values, ruinLocations is split into an array on demand, and Clone gives a shallow copy.
 */
using System;
using ProtoBuf;

[ProtoDerivedFromData(237, typeof(ProtoData))]
[ProtoContract]
public class ProtoStoryBookFragment : ProtoData
{
    public ProtoStoryBookFragment()
    {
        prefab = string.Empty;
        requiredItem = string.Empty;
        requiredExpression = null;
        ruinLocations = string.Empty;
        name = string.Empty;
    }

    [ProtoMember(2, IsRequired = false)]
    public string prefab { get; set; }

    [ProtoMember(3, IsRequired = false)]
    public string requiredItem { get; set; }

    [ProtoMember(4, IsRequired = false)]
    public ProtoExpression requiredExpression { get; set; }

    [ProtoMember(5, IsRequired = false)]
    public string name { get; set; }

    [ProtoMember(6, IsRequired = false)]
    public string bookId { get; set; }

    [ProtoMember(7, IsRequired = false)]
    public string lootTableId { get; set; }

    [ProtoMember(8, IsRequired = false)]
    public string ruinLocations { get; set; }

    /// <summary>
    /// Gets the array of ruin locations
    /// </summary>
    public string[] RuinLocations
    {
        get
        {
            // Splits on commas with empty entries kept: "a,b" gives two items and "" gives one
            // empty string; a null ruinLocations throws here.
            return ruinLocations.Split(new char[] { ',' });
        }
    }

    public ProtoStoryBookFragment Clone()
    {
        // Shallow copy: the clone shares the same requiredExpression object, so changes made
        // inside it show in both.
        return (ProtoStoryBookFragment)MemberwiseClone();
    }
   
}
