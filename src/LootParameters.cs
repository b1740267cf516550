/*
 * Carries the options for a loot roll: a forbidden-item list fixed at construction and a settable
 * IsUI flag.
 */
using System.Collections.Generic;

public class LootParameters : ILootParameters
{
	public LootParameters(IEnumerable<string> forbiddenItems)
	{
		ForbiddenItems = forbiddenItems;
	}

	public bool IsUI { get; set; }

	public IEnumerable<string> ForbiddenItems { get; private set; }
}
