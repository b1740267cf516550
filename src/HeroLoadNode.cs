using UnityEngine;

/// <summary>
/// Where a screen shows a hero, in a pose and with an expression.
/// </summary>
public class HeroLoadNode : MonoBehaviour
{
	public string HeroId;
	public string Pose;
	public string Expression;

	public bool Shown { get; private set; }

	public void SetHero(string heroId, string pose, string expression)
	{
		HeroId = heroId;
		Pose = pose;
		Expression = expression;
	}

	public void ShowHero()
	{
		Shown = HeroId != null;
	}

	public void SetAndShowHero(string heroId, string pose)
	{
		SetHero(heroId, pose, null);
		ShowHero();
	}
}
