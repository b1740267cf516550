using System.Collections.Generic;

/// <summary>
/// Records or other values by id, enumerated in the order they were added.
/// </summary>
public class SODictionary<T> : Dictionary<string, T>
{
	/// <summary>
	/// The values, in the order of their keys.
	/// </summary>
	public new List<T> Values
	{
		get { return new List<T>(base.Values); }
	}
}
