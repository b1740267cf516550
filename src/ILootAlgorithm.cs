/// <summary>
/// Decides whether one drop of a loot table comes, in place of its plain drop rate: Probability
/// is the chance that it comes next, Hit and Miss move it on after a roll, and BlobString is the
/// state it keeps in the player's save (null when it has none to keep).
/// </summary>
public interface ILootAlgorithm
{
	float Probability();

	void Hit();

	void Miss();

	string BlobString { get; set; }
}
