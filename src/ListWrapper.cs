/*
 * Serializable holder for a list of Unity objects, set by its constructor.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ListWrapper
{
	public List<Object> list;

	public ListWrapper(List<Object> newList)
	{
		list = newList;
	}
}
