/// <summary>
/// How hard a matchup item is to make; the merchant bins its items by it.
/// </summary>
public enum ComplexMerchantItemDifficulty
{
	Easy,
	Medium,
	Hard
}
