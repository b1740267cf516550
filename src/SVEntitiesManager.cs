using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The entities on the player's land, by the id of their record in the data.
/// </summary>
public class SVEntitiesManager : SVSingletonBehaviour<SVEntitiesManager>
{
	private readonly Dictionary<string, HashSet<GameObject>> _entities = new Dictionary<string, HashSet<GameObject>>();

	/// <summary>
	/// The entities of the land made from the record protoId.
	/// </summary>
	public static HashSet<GameObject> GetWorldEntitiesByProtoId(string protoId)
	{
		HashSet<GameObject> entities;
		return Instance._entities.TryGetValue(protoId, out entities) ? entities : new HashSet<GameObject>();
	}

	public void Register(string protoId, GameObject entity)
	{
		HashSet<GameObject> entities;
		if (!_entities.TryGetValue(protoId, out entities))
		{
			entities = _entities[protoId] = new HashSet<GameObject>();
		}
		entities.Add(entity);
	}

	public void Unregister(string protoId, GameObject entity)
	{
		HashSet<GameObject> entities;
		if (_entities.TryGetValue(protoId, out entities))
		{
			entities.Remove(entity);
		}
	}

	public void VisitEntities(Action<string, HashSet<GameObject>> visitor)
	{
		foreach (KeyValuePair<string, HashSet<GameObject>> entities in _entities)
		{
			visitor(entities.Key, entities.Value);
		}
	}
}
