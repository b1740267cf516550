/// <summary>
/// The dialog of the message of the day, which shows its cards.
/// </summary>
public class MotdMainDialog : SVDialog
{
}
