/// <summary>
/// A message of the day of the data.
/// </summary>
public class ProtoMotd : ProtoData
{
}
