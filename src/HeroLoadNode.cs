using UnityEngine;

/// <summary>
/// Where a screen shows a hero, in a pose and with an expression.
/// </summary>
public class HeroLoadNode : MonoBehaviour
{
	public string HeroId;
	public string Pose;
	public string Expression;

	public void SetHero(string heroId, string pose, string expression)
	{
		HeroId = heroId;
		Pose = pose;
		Expression = expression;
	}
}
