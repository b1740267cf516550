/// <summary>
/// The count of one item in an inventory. Changes made on it directly are not tracked as
/// economy events.
/// </summary>
public class SVInventoryItem
{
	public int Count { get; private set; }

	public SVInventoryItem(int count)
	{
		Count = count;
	}

	public void Add(int amount)
	{
		Count += amount;
	}

	/// <summary>
	/// Takes away up to amount; the count never goes below zero.
	/// </summary>
	public void Remove(int amount)
	{
		Count = System.Math.Max(0, Count - amount);
	}
}
