using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's heroes: those on the game board by name, and the prefabs that show them on screens.
/// </summary>
public class HeroManager : SVSingletonBehaviour<HeroManager>
{
	private readonly Dictionary<string, HeroBehavior> _heroes = new Dictionary<string, HeroBehavior>();

	/// <summary>
	/// The prefab that shows a hero on screens (Resources/Heroes/visualUI), or null where there
	/// is none.
	/// </summary>
	public GameObject LoadHeroUIPrefab(string visualUI)
	{
		return SVAssetManager.Load<GameObject>("Heroes/" + visualUI);
	}

	public HeroBehavior GetHero(string heroName)
	{
		HeroBehavior hero;
		return _heroes.TryGetValue(heroName, out hero) && hero != null ? hero : null;
	}

	/// <summary>
	/// Puts the hero on the game board at position.
	/// </summary>
	public HeroBehavior SpawnAndRegisterLocalHero(string heroName, Vector3 position)
	{
		GameObject hero = new GameObject(heroName);
		hero.transform.position = position;
		_heroes[heroName] = hero.AddComponent<HeroBehavior>();
		return _heroes[heroName];
	}
}
