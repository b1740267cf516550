using System;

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

	public bool GetDayNightParticleEnabled()
	{
		return _dayNightParticleEnabled;
	}

	public void SetDayNightParticleEnabled(bool enabled)
	{
		_dayNightParticleEnabled = enabled;
	}
}
