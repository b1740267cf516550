/*
 * Protobuf data for one loot technique, subtype 404, pairing loot table names with a drop count.
 */
using ProtoBuf;


/// <summary>
/// 標準のルートテーブルを元にしてドロップ数をあらかじめ決めて実行する
/// </summary>
[ProtoContract]
[ProtoDerivedFromData(404, typeof(ProtoLootTechniqueData))]
public class ProtoLootDropNTechniqueData : ProtoLootTechniqueData
{
	public ProtoLootDropNTechniqueData() : base()
	{
		lootTables = new string[0];
		// A count of one applies when the message carries no count.
		dropCount = 1;
	}

	#region ProtoMembers
	[ProtoMember(1, IsRequired = false)]	  public string[] lootTables;
	[ProtoMember(2, IsRequired = false)]	  public int dropCount;

    #endregion
}
