/*
 * Pairs a technique kind with its settings object and is registered as subtype 261 of ProtoData.
 */
using ProtoBuf;

[ProtoContract]
[ProtoDerivedFromData(261, typeof(ProtoData))]
public class ProtoLootTableTechnique : ProtoData
{
    public ProtoLootTableTechnique() : base()
    {
		techniqueType = LootTechniqueType.Default;
    }

	#region ProtoMembers
	/// <summary>
	/// Required, so it is written even when it equals the Default value set above.
	/// </summary>
	[ProtoMember(2, IsRequired = true )]	public LootTechniqueType techniqueType { get; set; }
	/// <summary>
	/// Optional and may be null; holds one of the ProtoLootTechniqueData subtypes.
	/// </summary>
	[ProtoMember(3, IsRequired = false)]	public ProtoLootTechniqueData techniqueData { get; set; }
	#endregion
}
