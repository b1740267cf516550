using System.Collections.Generic;

/// <summary>
/// A record the market sells: its icon, costs, sale price and the expressions that show it and
/// let it be bought.
/// </summary>
public interface IProtoMarketItem
{
	string marketIcon { get; }

	KeyValuePair<string, int>[] purchaseCosts { get; }

	int sellPrice { get; }

	ProtoExpression visibleExpression { get; }

	ProtoExpression buyableExpression { get; }
}
