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

	/// <summary>
	/// A new entity of the land from prefab, at position, on the layer given.
	/// </summary>
	public static GameObject CreateEntity(GameObject prefab, Vector3 position, int layer)
	{
		GameObject entity = UnityEngine.Object.Instantiate(prefab) as GameObject;
		entity.transform.position = position;
		entity.layer = layer;
		entity.SetActive(true);
		return entity;
	}

	/// <summary>
	/// Lets the player move the entity: it becomes the one being placed.
	/// </summary>
	public void MoveEntity(GameObject entity)
	{
		EntityPlacementController.Instance.SelectedEntity = entity;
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
