/// <summary>
/// A card of the message of the day: its record, the dialog that shows it, and whether it loads
/// after the dialog opens.
/// </summary>
public interface IMotdData
{
	ProtoMotd MotdData { get; set; }

	MotdMainDialog MotdMainDialog { get; set; }

	bool AsynchronousLoad { get; }

	void InitMotd();
}
