/*
 * Instantiates HeroPrefab under HeroContainer on Start, centred at unit scale, and starts its idle
 * animation with a celebrate action when it has a HeroUIBehavior; with no container or prefab,
 * nothing is created.
 */
using Wellezo.Zdk.ZLocalization;
using UnityEngine;

public class Spring2014ScorchDialog : MonoBehaviour
{
	public GameObject HeroContainer;
	public GameObject HeroPrefab;

	void Start()
	{
		if (this.HeroContainer != null)
		{
			this.SetHeroPrefab();
		}
	}

	private void SetHeroPrefab()
	{
		if (this.HeroPrefab != null)
		{
			GameObject hero = (GameObject)GameObject.Instantiate(this.HeroPrefab);

			if (hero != null)
			{
				hero.transform.parent = this.HeroContainer.transform;
				hero.transform.localPosition = Vector3.zero;
				hero.transform.localScale = Vector3.one;

				HeroUIBehavior ui = hero.GetComponent<HeroUIBehavior>();
				if( ui != null )
				{
					ui.Setup("idle_01", new string[] { "celebrate" });
				}
			}
		}
	}
}
