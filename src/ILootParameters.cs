using System.Collections.Generic;

/// <summary>
/// How a loot table is read: for the UI (which also shows the drops that never come, at a 0%
/// rate), and the items that must not drop.
/// </summary>
public interface ILootParameters
{
	bool IsUI { get; set; }

	IEnumerable<string> ForbiddenItems { get; }
}
