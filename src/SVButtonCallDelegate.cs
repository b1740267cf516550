using System;
using UnityEngine;

/// <summary>
/// A button of a screen: a click (the toolkit's OnClick) raises Clicked.
/// </summary>
public class SVButtonCallDelegate : MonoBehaviour
{
	public event Action<SVButtonCallDelegate> Clicked;

	private void OnClick()
	{
		OnActivate();
	}

	public void OnActivate()
	{
		if (Clicked != null)
		{
			Clicked(this);
		}
	}
}
