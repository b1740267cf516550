using System.Linq;

/// <summary>
/// The player's vault, which holds items up to the size of its level (the ProtoVaultLevel of the
/// player's vault level, 1 until upgraded).
/// </summary>
public class VaultManager : SVSingletonBehaviour<VaultManager>
{
	/// <summary>
	/// How many of the item the player may hold; 0 where the data sets no limit.
	/// </summary>
	public static int GetItemLimit(ProtoInventoryItem item)
	{
		int level = System.Math.Max(1, GameInventoryManager.Instance.GetFlag("vault_level"));
		ProtoVaultLevel vaultLevel = SVProtoDatabase.GetSODictionaryByType<ProtoVaultLevel>().Values.FirstOrDefault(v => v.level == level);
		return vaultLevel == null ? 0 : vaultLevel.totalItems;
	}
}
