using ProtoBuf;

/// <summary>
/// A drop of a loot table that always comes: an item and its amount, or the expression that
/// gives the amount.
/// </summary>
[ProtoContract]
public class ProtoFixedLootInfo
{
	[ProtoMember(1, IsRequired = false)]
	public string item { get; set; }

	[ProtoMember(2, IsRequired = false)]
	public int amount { get; set; }

	[ProtoMember(3, IsRequired = false)]
	public ProtoExpression amountExpression { get; set; }

	public int GetAmount()
	{
		return amountExpression.IsNullOrEmpty() ? amount : amountExpression.EvaluateOrDefault<int>(0);
	}
}
