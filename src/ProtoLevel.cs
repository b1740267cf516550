using ProtoBuf;

/// <summary>
/// A level the player reaches with the experience (xp) it takes.
/// </summary>
[ProtoContract]
[ProtoDerivedFromData(203, typeof(ProtoData))]
public class ProtoLevel : ProtoData
{
	[ProtoMember(2, IsRequired = false)]
	public int level { get; set; }

	[ProtoMember(3, IsRequired = false)]
	public int xpRequired { get; set; }
}
