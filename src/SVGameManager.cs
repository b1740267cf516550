using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Wellezo.Zdk;

/// <summary>
/// The game's own manager: who is playing, and the player's save (the user blob). Each component
/// that registers gives its state to every save under its type's name, and gets it back when the
/// game loads: at the start for those registered by then, at once for those that register later.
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
		if (_loadedBlob != null)
		{
			Restore(component);
		}
	}

	public void UnregisterComponentFromUserBlob(IUserBlobCallbacks2 component)
	{
		_blobComponents.Remove(component);
		_restoredComponents.Remove(component);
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
			Restore(component);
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
		if (!_loadedBlob.TryGetValue(component.GetType().Name, out data) || !(data is Dictionary<string, object>))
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
			_loadedBlob[component.GetType().Name] = component.GetBlobDataToSave();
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
