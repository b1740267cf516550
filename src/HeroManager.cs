using UnityEngine;

/// <summary>
/// The game's heroes.
/// </summary>
public class HeroManager : SVSingletonBehaviour<HeroManager>
{
	/// <summary>
	/// The prefab that shows a hero on screens (Resources/Heroes/visualUI), or null where there
	/// is none.
	/// </summary>
	public GameObject LoadHeroUIPrefab(string visualUI)
	{
		return SVAssetManager.Load<GameObject>("Heroes/" + visualUI);
	}
}
