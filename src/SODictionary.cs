using System.Collections.Generic;

/// <summary>
/// Records or other values by id, enumerated in the order they were added.
/// </summary>
public class SODictionary<T> : Dictionary<string, T>
{
}
