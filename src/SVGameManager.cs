using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Wellezo.Zdk;

/// <summary>
/// The game's own manager: who is playing, and the player's save (the user blob). Each component
/// that registers gives its state to every save under its type's name (and, on an entity of the
/// board, its entity's key), and gets it back when the game loads: at the start for those
/// registered by then, at once for those that register later; a component of an entity once the
/// entity has loaded, which also gets back the dynamic components that its save holds.
/// Nothing is saved before the game has loaded, so that a start never overwrites the save with
/// fresh state, nor a component's state before it has got its own back.
/// </summary>
public class SVGameManager : SVSingletonBehaviour<SVGameManager>
{
	public static long PlayerID { get; set; }

	public static string FacebookID { get; set; }

	public GameArtSwap ArtSwap { get; set; }

	private readonly List<IUserBlobCallbacks2> _blobComponents = new List<IUserBlobCallbacks2>();
	// The components that have got their state back; a save made while the others are still
	// being restored keeps what the save holds for them.
	private readonly List<IUserBlobCallbacks2> _restoredComponents = new List<IUserBlobCallbacks2>();
	private Dictionary<string, object> _loadedBlob;

	public void RegisterComponentForUserBlob(IUserBlobCallbacks2 component)
	{
		if (_blobComponents.Contains(component))
		{
			return;
		}
		_blobComponents.Add(component);
		if (_loadedBlob != null && IsLoaded(component))
		{
			Restore(component);
		}
	}

	/// <summary>
	/// A dynamic component unregistered is gone from the save with its state.
	/// </summary>
	public void UnregisterComponentFromUserBlob(IUserBlobCallbacks2 component)
	{
		if (component is IDynamicComponent && _loadedBlob != null)
		{
			_loadedBlob.Remove(Key(component));
		}
		_blobComponents.Remove(component);
		_restoredComponents.Remove(component);
	}

	private static SVDataScript Entity(IUserBlobCallbacks2 component)
	{
		Component script = component as Component;
		return script == null ? null : script.GetComponent<SVDataScript>();
	}

	private static bool IsLoaded(IUserBlobCallbacks2 component)
	{
		SVDataScript entity = Entity(component);
		return entity == null || entity.Loaded;
	}

	private static string Key(IUserBlobCallbacks2 component)
	{
		SVDataScript entity = Entity(component);
		return component.GetType().Name + (entity == null ? string.Empty : "/" + entity.EntityKey);
	}

	/// <summary>
	/// The entity has loaded on the board: its components get their state back, and it gets back
	/// the dynamic components that its save holds.
	/// </summary>
	public void RestoreEntity(GameObject entity)
	{
		if (_loadedBlob == null)
		{
			return;
		}
		string suffix = "/" + entity.GetComponent<SVDataScript>().EntityKey;
		foreach (string key in new List<string>(_loadedBlob.Keys))
		{
			Type type = key.EndsWith(suffix) ? GetType().Assembly.GetType(key.Substring(0, key.Length - suffix.Length)) : null;
			if (type != null && typeof(IDynamicComponent).IsAssignableFrom(type) && entity.GetComponent(type) == null)
			{
				entity.AddComponent(type);
			}
		}
		foreach (IUserBlobCallbacks2 component in _blobComponents.ToArray())
		{
			if (!_restoredComponents.Contains(component) && Entity(component) != null && Entity(component).gameObject == entity)
			{
				Restore(component);
			}
		}
	}

	private void Awake()
	{
		SVEntityChunkManager.AllEntitiesLoaded = false;
	}

	public IEnumerator StartupInitializer()
	{
		_loadedBlob = UserBlobService.Load(PlayerID);
		if (_loadedBlob == null)
		{
			Debug.Log("No saved progress for player " + PlayerID + "; starting a new game");
			_loadedBlob = new Dictionary<string, object>();
		}
		foreach (IUserBlobCallbacks2 component in _blobComponents.ToArray())
		{
			if (IsLoaded(component))
			{
				Restore(component);
			}
		}
		foreach (SVDataScript entity in FindObjectsOfType<SVDataScript>())
		{
			if (entity.Loaded)
			{
				RestoreEntity(entity.gameObject);
			}
		}
		Debug.Log("Game loaded for player " + PlayerID);
		SVEntityChunkManager.RaiseLoadAddedEntitiesComplete();
		SVEngineNotifications.RaiseGameDidLoad();
		yield break;
	}

	private void Restore(IUserBlobCallbacks2 component)
	{
		_restoredComponents.Add(component);
		object data;
		if (!_loadedBlob.TryGetValue(Key(component), out data) || !(data is Dictionary<string, object>))
		{
			return;
		}
		try
		{
			component.RestoreFromBlobData((Dictionary<string, object>)data);
		}
		catch (Exception e)
		{
			Debug.LogError("Could not restore " + component.GetType().Name + ": " + e.Message);
		}
	}

	public static void SaveGameProgress()
	{
		Instance.Save();
	}

	public void ImmediatelySaveUserBlobAndStartSync()
	{
		Save();
	}

	private void Save()
	{
		if (_loadedBlob == null)
		{
			return;
		}
		foreach (IUserBlobCallbacks2 component in _restoredComponents)
		{
			_loadedBlob[Key(component)] = component.GetBlobDataToSave();
		}
		UserBlobService.Save(PlayerID, _loadedBlob);
	}

	private void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			Save();
		}
	}

	private void OnApplicationQuit()
	{
		Save();
	}
}
