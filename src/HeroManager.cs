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

	/// <summary>
	/// The ruin of the land a hero explores, by its id.
	/// </summary>
	public RuinBehavior GetRuin(string locationId)
	{
		foreach (RuinBehavior ruin in Object.FindObjectsOfType<RuinBehavior>())
		{
			if (ruin.LocationId == locationId)
			{
				return ruin;
			}
		}
		return null;
	}

	/// <summary>
	/// Takes the hero of that id off the game board.
	/// </summary>
	public void DestroyHero(string uniqueId)
	{
		foreach (HeroBehavior hero in Object.FindObjectsOfType<HeroBehavior>())
		{
			if (hero.UniqueId == uniqueId)
			{
				Object.Destroy(hero.gameObject);
			}
		}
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
