/// <summary>
/// A record that shows as an item, with its icon.
/// </summary>
public interface IProtoItem
{
	string icon { get; }
}
