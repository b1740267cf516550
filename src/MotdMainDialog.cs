/// <summary>
/// The dialog of the message of the day, which shows its cards.
/// </summary>
public class MotdMainDialog : SVDialog
{
	/// <summary>
	/// Takes a card off the dialog at once; the dialog closes with its last card.
	/// </summary>
	public void DismissCardNow(IMotdData card)
	{
		UnityEngine.Object.Destroy(((UnityEngine.Component)card).gameObject);
		if (GetComponentsInChildren<IMotdData>(true).Length <= 1)
		{
			SVUIManager.Instance.CloseDialog(gameObject);
		}
	}
}
