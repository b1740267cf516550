/// <summary>
/// Kept in the game's data as a number; the data names no value of it.
/// </summary>
public enum DragonMerchantOrderLength
{
}
