using System;
using UnityEngine;

/// <summary>
/// The device's back button. A press is ignored while BackButtonEnabledCallback says no; else it
/// goes to the topmost open screen, or, with none open, dismisses what DismissUICallback closes,
/// or, where that closes nothing, asks to leave through BackButtonExitCallback.
/// </summary>
public class SVHardware : SVSingletonBehaviour<SVHardware>
{
	public static SVHardware Singleton
	{
		get { return Instance; }
	}

	public Func<bool> BackButtonEnabledCallback;
	public Func<bool> DismissUICallback;
	public Action BackButtonExitCallback;

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnBackButton();
		}
	}

	private void OnBackButton()
	{
		if (BackButtonEnabledCallback != null && !BackButtonEnabledCallback())
		{
			return;
		}
		SVUIManager ui = SVUIManager.Instance;
		if (ui.AnyOpenDialogs())
		{
			SVDialog top = null;
			foreach (SVDialog dialog in ui.GetOpenDialogs())
			{
				top = dialog;
			}
			top.OnBackButton();
		}
		else if ((DismissUICallback == null || !DismissUICallback()) && BackButtonExitCallback != null)
		{
			BackButtonExitCallback();
		}
	}
}
