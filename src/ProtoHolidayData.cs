/// <summary>
/// The data of a holiday (a timed event): the hero who presents it.
/// </summary>
public interface ProtoHolidayData
{
	string hero { get; }
}
