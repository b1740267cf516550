using UnityEngine;

/// <summary>
/// A ruin on the land, explored by a hero until ExplorationEndTime.
/// </summary>
public class RuinBehavior : MonoBehaviour
{
	public string LocationId;
	public long ExplorationEndTime;

	public long SecondsRemainingForExploration
	{
		get { return System.Math.Max(0, ExplorationEndTime - SVTime.CurrentUnix()); }
	}

	public string GetTimeRemainingString()
	{
		return SVTime.SecondsAsFormattedString((int)SecondsRemainingForExploration);
	}
}
