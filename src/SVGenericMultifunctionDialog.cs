using System;
using UnityEngine;
using Wellezo.Zdk.ZLocalization;

/// <summary>
/// A dialog with a title, a text and up to as many buttons as its prefab has. Any button calls
/// its callback, if it has one, and closes the dialog; the back button presses the button at
/// HardwareBackButtonIndex, or closes the dialog where there is none.
/// </summary>
public class SVGenericMultifunctionDialog : SVDialog
{
	public UILabel TitleLabel;
	public UILabel BodyLabel;
	public SVButtonCallDelegate[] Buttons;
	public UILabel[] ButtonLabels;

	private Action[] _callbacks = new Action[0];

	public int HardwareBackButtonIndex { get; set; }

	public static SVGenericMultifunctionDialog OpenLocalized(string titleKey, string bodyKey, string[] buttonKeys)
	{
		SVGenericMultifunctionDialog dialog = SVUIManager.Instance.OpenCustomDialog<SVGenericMultifunctionDialog>();
		dialog.TitleLabel.text = ZLoc.T("Dialogs", titleKey);
		dialog.BodyLabel.text = ZLoc.T("Dialogs", bodyKey);
		for (int i = 0; i < dialog.Buttons.Length; i++)
		{
			dialog.Buttons[i].gameObject.SetActive(i < buttonKeys.Length);
			dialog.ButtonLabels[i].text = i < buttonKeys.Length ? ZLoc.T("Dialogs", buttonKeys[i]) : string.Empty;
		}
		return dialog;
	}

	private void Awake()
	{
		HardwareBackButtonIndex = -1;
		for (int i = 0; i < Buttons.Length; i++)
		{
			int index = i;
			Buttons[i].Clicked += button => Press(index);
		}
	}

	public void SetButtonCallbacks(Action[] callbacks)
	{
		_callbacks = callbacks;
	}

	private void Press(int index)
	{
		if (index < _callbacks.Length && _callbacks[index] != null)
		{
			_callbacks[index]();
		}
		Close();
	}

	public override void OnBackButton()
	{
		if (HardwareBackButtonIndex >= 0)
		{
			Press(HardwareBackButtonIndex);
		}
		else
		{
			base.OnBackButton();
		}
	}

	public void Close()
	{
		SVUIManager.Instance.CloseDialog(gameObject);
	}
}
