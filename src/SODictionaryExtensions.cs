/*
 * Copies a string-keyed Dictionary into a new SODictionary with Add, entry by entry; a null source
 * throws when it is enumerated.
 */
using System.Collections.Generic;

/// <summary>
/// Turns other dictionaries into SODictionary.
/// </summary>
public static class SODictionaryExtensions
{
	public static SODictionary<T> ToSODictionary<T>(this Dictionary<string, T> dictionary)
	{
		SODictionary<T> result = new SODictionary<T>();
		foreach (KeyValuePair<string, T> entry in dictionary)
		{
			result.Add(entry.Key, entry.Value);
		}
		return result;
	}
}
