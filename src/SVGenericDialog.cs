using System;
using Wellezo.Zdk.ZLocalization;

/// <summary>
/// A message with one button: onButton is called when the button is pressed, onClose whenever
/// the dialog closes.
/// </summary>
public static class SVGenericDialog
{
	public static SVGenericMultifunctionDialog Open(string title, string body, string button, Action onButton, Action onClose)
	{
		SVGenericMultifunctionDialog dialog = SVGenericMultifunctionDialog.Open(title, body, new string[] { button });
		dialog.SetButtonCallbacks(new Action[] { onButton });
		dialog.CloseDelegate = onClose;
		return dialog;
	}

	public static SVGenericMultifunctionDialog OpenLocalized(string titleKey, string bodyKey, string buttonKey, Action onButton, Action onClose)
	{
		return Open(ZLoc.T("Dialogs", titleKey), ZLoc.T("Dialogs", bodyKey), ZLoc.T("Dialogs", buttonKey), onButton, onClose);
	}
}
