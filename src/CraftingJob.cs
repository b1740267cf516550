/// <summary>
/// A job of the crafting manager: what it makes.
/// </summary>
public class CraftingJob
{
	public string RewardName { get; set; }
}
