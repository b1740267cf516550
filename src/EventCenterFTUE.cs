/// <summary>
/// The event center as the tutorial shows it, at a stage of the tutorial.
/// </summary>
public class EventCenterFTUE : SVDialog
{
	private const string PrefabName = "UIPrefabFolder/EventCenterFTUE";

	private int _stage;

	public static void Open(int stage)
	{
		SVSingletonBehaviour<DialogManager>.Instance.QueueDialogByName(PrefabName, delegate(SVDialog dialog)
		{
			EventCenterFTUE ftue = dialog == null ? null : dialog.GetComponent<EventCenterFTUE>();
			if (ftue != null)
			{
				ftue._stage = stage;
			}
		});
	}
}
