/*
 * Protobuf data for one loot technique, subtype 406, holding a list of loot table names.
 */
using ProtoBuf;


/// <summary>
/// ルートテーブルを無作為抽出してドロップする
/// </summary>
[ProtoContract]
[ProtoDerivedFromData(406, typeof(ProtoLootTechniqueData))]
public class ProtoLootRandomTableTechniqueData : ProtoLootTechniqueData
{
	public ProtoLootRandomTableTechniqueData() : base()
	{
		// Leaves an empty array, not null, when the message carries no names.
		lootTables = new string[0];
	}

	#region ProtoMembers
	[ProtoMember(1, IsRequired = false)]	  public string[] lootTables;

    #endregion
}
