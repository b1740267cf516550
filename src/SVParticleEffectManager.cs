using System;
using UnityEngine;

/// <summary>
/// The game's particle effects. They are loaded once the game has loaded, and OnParticlesLoaded
/// is raised then; the day/night particles can be switched on and off.
/// </summary>
public class SVParticleEffectManager : SVSingletonBehaviour<SVParticleEffectManager>
{
	public static event Action OnParticlesLoaded;

	private bool _dayNightParticleEnabled;

	private void Awake()
	{
		SVEngineNotifications.GameDidLoad += LoadParticles;
	}

	private void OnDestroy()
	{
		SVEngineNotifications.GameDidLoad -= LoadParticles;
	}

	private void LoadParticles()
	{
		if (OnParticlesLoaded != null)
		{
			OnParticlesLoaded();
		}
	}

	/// <summary>
	/// The prefab of a particle effect (Resources/Particles/name), or null where there is none.
	/// </summary>
	public GameObject GetPrefab(string effectName)
	{
		return SVAssetManager.Load<GameObject>("Particles/" + effectName);
	}

	public bool GetDayNightParticleEnabled()
	{
		return _dayNightParticleEnabled;
	}

	public void SetDayNightParticleEnabled(bool enabled)
	{
		_dayNightParticleEnabled = enabled;
	}
}
