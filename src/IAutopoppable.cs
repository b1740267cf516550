/// <summary>
/// A dialog that can pop up by itself: its record, and Show, which sets it up with the record's
/// parameters and says whether it shows.
/// </summary>
public interface IAutopoppable
{
	ProtoAutopop AutopopData { get; set; }

	bool Show(string[] showParams);
}
