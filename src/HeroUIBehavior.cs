using UnityEngine;

/// <summary>
/// A hero shown on a screen: the animation it plays and the expressions it shows.
/// </summary>
public class HeroUIBehavior : MonoBehaviour
{
	public string Animation { get; private set; }

	public string[] Expressions { get; private set; }

	public void Setup(string animation, string[] expressions)
	{
		Animation = animation;
		Expressions = expressions;
	}
}
