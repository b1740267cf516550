/// <summary>
/// A record of a building that is built, or wrecked, in stages: the seconds its timed stage takes.
/// </summary>
public interface IProtoMultiStageBuilding
{
	int constructionTimeSeconds { get; }
}
