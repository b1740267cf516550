/*
 * Protobuf data for one loot technique, registered as subtype 405 of ProtoLootTechniqueData,
 * holding loot table names.
 */
using ProtoBuf;


/// <summary>
/// ルートコレクション中のルートテーブルをドロップする
/// </summary>
[ProtoContract]
[ProtoDerivedFromData(405, typeof(ProtoLootTechniqueData))]
public class ProtoLootCollectionHatchTechniqueData : ProtoLootTechniqueData
{
	public ProtoLootCollectionHatchTechniqueData() : base()
	{
		// Leaves an empty array, not null, when the message carries no names.
		lootTables = new string[0];
	}

	#region ProtoMembers
	[ProtoMember(1, IsRequired = false)]	  public string[] lootTables;

    #endregion
}
