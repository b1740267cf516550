/// <summary>
/// A hero of the data, with the prefab that shows it on screens.
/// </summary>
public class ProtoHero : ProtoData
{
	public string visualUI { get; set; }
}
