/// <summary>
/// How a loot table decides what a roll gives.
/// </summary>
public enum LootTechniqueType
{
	Default,
	Standard,
	DropN,
	CollectionHatch,
	RandomTable
}
