/// <summary>
/// Something a boost can be applied to: the kind of boost it takes and where it is, whether it
/// takes an operation, how many items that costs, and applying it.
/// </summary>
public interface IBoostHandler
{
	BoostOpType BoostType { get; }

	string BoostLocation { get; }

	bool SupportsBoost(ProtoBoostOp op);

	int ItemsRequired(ProtoBoostOp op);

	void ApplyBoost(ProtoBoostOp op);
}
