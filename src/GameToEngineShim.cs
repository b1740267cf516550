/// <summary>
/// Hands the engine's side the game's own parts: the inventory manager the engine saves, the
/// player's settings, and the particle effects those settings act on.
/// </summary>
public class GameToEngineShim : SVSingletonBehaviour<GameToEngineShim>
{
	private void Awake()
	{
		gameObject.AddComponent<GameInventoryManager>();
		gameObject.AddComponent<SVParticleEffectManager>();
		gameObject.AddComponent<SettingsManager>();
	}
}
