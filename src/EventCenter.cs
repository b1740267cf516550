using UnityEngine;

/// <summary>
/// The event center: the screen of the active timed events, opened on a tab, and scrolled to a
/// module where one is asked for. While open it is GameEventManager's EventCenter.
/// </summary>
public class EventCenter : SVDialog
{
	private EventCenterTabs.Tabs _tab;
	private string _module = string.Empty;

	private void Start()
	{
		SVSingletonBehaviour<GameEventManager>.Instance.EventCenter = this;
	}

	private void OnDestroy()
	{
		if (SVSingletonBehaviour<GameEventManager>.Instance.EventCenter == this)
		{
			SVSingletonBehaviour<GameEventManager>.Instance.EventCenter = null;
		}
	}

	public void SetTab(EventCenterTabs.Tabs tab, string module)
	{
		_tab = tab;
		_module = module;
	}

	public void JumpToModule(string module)
	{
		_module = module;
	}
}
