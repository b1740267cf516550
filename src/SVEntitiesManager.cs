using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The entities on the player's land, by the id of their record in the data.
/// </summary>
public class SVEntitiesManager : SVSingletonBehaviour<SVEntitiesManager>
{
	private readonly Dictionary<string, HashSet<GameObject>> _entities = new Dictionary<string, HashSet<GameObject>>();

	public void VisitEntities(Action<string, HashSet<GameObject>> visitor)
	{
		foreach (KeyValuePair<string, HashSet<GameObject>> entities in _entities)
		{
			visitor(entities.Key, entities.Value);
		}
	}
}
