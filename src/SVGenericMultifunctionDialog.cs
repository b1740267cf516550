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
	public SVButtonCallDelegate CloseButton;

	private Action[] _callbacks = new Action[0];

	public int HardwareBackButtonIndex { get; set; }

	/// <summary>Whether a button closes the dialog after its callback; it does unless set off.</summary>
	public bool DismissOnAnyButton { get; set; }

	/// <summary>Whether the dialog shows its close button; it does not unless set on.</summary>
	public bool ShowCloseButton
	{
		get { return CloseButton.gameObject.activeSelf; }
		set { CloseButton.gameObject.SetActive(value); }
	}

	public static SVGenericMultifunctionDialog OpenLocalized(string titleKey, string bodyKey, string[] buttonKeys)
	{
		return Open(ZLoc.T("Dialogs", titleKey), ZLoc.T("Dialogs", bodyKey), Array.ConvertAll(buttonKeys, key => ZLoc.T("Dialogs", key)));
	}

	public static SVGenericMultifunctionDialog Open(string title, string body, string[] buttons)
	{
		SVGenericMultifunctionDialog dialog = SVUIManager.Instance.OpenCustomDialog<SVGenericMultifunctionDialog>();
		dialog.TitleLabel.text = title;
		dialog.BodyLabel.text = body;
		for (int i = 0; i < dialog.Buttons.Length; i++)
		{
			dialog.Buttons[i].gameObject.SetActive(i < buttons.Length);
			dialog.ButtonLabels[i].text = i < buttons.Length ? buttons[i] : string.Empty;
		}
		return dialog;
	}

	private void Awake()
	{
		HardwareBackButtonIndex = -1;
		DismissOnAnyButton = true;
		CloseButton.gameObject.SetActive(false);
		CloseButton.Clicked += button => Close();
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
		if (DismissOnAnyButton)
		{
			Close();
		}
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
