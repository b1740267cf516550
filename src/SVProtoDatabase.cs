using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The game's data, loaded when the component wakes. Records are looked up by id, alone or with
/// every record of a kind.
/// </summary>
public class SVProtoDatabase : SVSingletonBehaviour<SVProtoDatabase>
{
	protected ProtoDatabase _protoDB;
	protected Dictionary<string, ProtoData> _datas = new Dictionary<string, ProtoData>();
	protected Dictionary<Type, IDictionary> _cachedSOSearches = new Dictionary<Type, IDictionary>();

	private void Awake()
	{
		Load();
	}

	/// <summary>
	/// Reads the data; the game's own database overrides it with the reading of its data file.
	/// </summary>
	protected virtual void Load()
	{
	}

	public static T GetDataByTypeAndId<T>(string id) where T : class
	{
		ProtoData data;
		if (id == null || !Instance._datas.TryGetValue(id, out data))
		{
			return null;
		}
		return data as T;
	}

	public static ProtoSetting GetSetting(string name)
	{
		return GetDataByTypeAndId<ProtoSetting>(name);
	}

	/// <summary>
	/// Every record of type T by id, in sortKey order. With useCache the search is kept and
	/// handed out again until the data is loaded anew.
	/// </summary>
	public static SODictionary<T> GetSODictionaryByType<T>(bool useCache = false) where T : class
	{
		IDictionary cached;
		if (useCache && Instance._cachedSOSearches.TryGetValue(typeof(T), out cached))
		{
			return (SODictionary<T>)cached;
		}
		SODictionary<T> result = new SODictionary<T>();
		foreach (ProtoData data in Instance._datas.Values.Where(d => d is T).OrderBy(d => d.sortKey).ThenBy(d => d.id, StringComparer.Ordinal))
		{
			result.Add(data.id, data as T);
		}
		if (useCache)
		{
			Instance._cachedSOSearches[typeof(T)] = result;
		}
		return result;
	}
}
