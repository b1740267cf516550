using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the game's start-up steps in order. Each initializer runs once, as a coroutine of the
/// component it belongs to, after the type it depends on has finished: a type with an initializer
/// of its own has finished when that initializer has run to its end, any other type as soon as a
/// live component of it exists.
/// </summary>
public static class SVStartupManager
{
	public delegate IEnumerator Initializer();

	private class Entry
	{
		public Type type;
		public MonoBehaviour owner;
		public bool finished;
	}

	private static readonly List<Entry> _entries = new List<Entry>();

	public static void AddInitializer(Type type, Initializer initializer, Type dependsOn)
	{
		_entries.RemoveAll(e => e.owner == null);
		Entry entry = new Entry { type = type, owner = (MonoBehaviour)initializer.Target };
		_entries.Add(entry);
		entry.owner.StartCoroutine(RunInitializer(entry, initializer, dependsOn));
	}

	private static bool IsFinished(Type type)
	{
		List<Entry> registered = _entries.FindAll(e => e.type == type && e.owner != null);
		if (registered.Count == 0)
		{
			return UnityEngine.Object.FindObjectOfType(type) != null;
		}
		return registered.TrueForAll(e => e.finished);
	}

	private static IEnumerator RunInitializer(Entry entry, Initializer initializer, Type dependsOn)
	{
		while (dependsOn != null && !IsFinished(dependsOn))
		{
			yield return null;
		}
		Debug.Log("Startup: running " + entry.type.Name);
		yield return initializer();
		entry.finished = true;
		Debug.Log("Startup: " + entry.type.Name + " finished");
	}
}
