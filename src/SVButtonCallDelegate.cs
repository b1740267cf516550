using System;
using UnityEngine;

/// <summary>
/// A button of a screen: a click (the toolkit's OnClick) raises Clicked, then calls
/// OnActivateMethod where one is set.
/// </summary>
public class SVButtonCallDelegate : MonoBehaviour
{
	public delegate void OnActivate(SVButtonCallDelegate dispatchingComponent);

	public event OnActivate Clicked;

	public OnActivate OnActivateMethod;

	private void OnClick()
	{
		Activate();
	}

	public void Activate()
	{
		if (Clicked != null)
		{
			Clicked(this);
		}
		if (OnActivateMethod != null)
		{
			OnActivateMethod(this);
		}
	}
}
