/*
 * Empty base type from which the loot technique data classes derive.
 */
using ProtoBuf;


/// <summary>
/// データオブジェクト（注意。[ProtoContract]属性を必ず指定する）
/// </summary>
[ProtoContract]
public class ProtoLootTechniqueData
{
    public ProtoLootTechniqueData()
    {
    }
}
