/// <summary>
/// The market, the game's store, open at a category.
/// </summary>
public class Market : SVDialog
{
	public string CategoryId { get; private set; }

	public void SetCategoryByCategoryId(string categoryId)
	{
		CategoryId = categoryId;
	}
}
