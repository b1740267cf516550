/*
 * Protobuf data for one loot technique, subtype 403, holding a list of loot table names.
 */
using ProtoBuf;


/// <summary>
/// 標準のルートテーブルの実行
/// </summary>
[ProtoContract]
[ProtoDerivedFromData(403, typeof(ProtoLootTechniqueData))]
public class ProtoLootStandardTechniqueData : ProtoLootTechniqueData
{
	public ProtoLootStandardTechniqueData() : base()
	{
		// Leaves an empty array, not null, when the message carries no names.
		lootTables = new string[0];
	}

	#region ProtoMembers
	[ProtoMember(1, IsRequired = false)]	  public string[] lootTables;

    #endregion
}
