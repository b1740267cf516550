using System;
using UnityEngine;

/// <summary>
/// The window that PickWindowManager shows over a picked entity; DismissAction is what its
/// dismissal does.
/// </summary>
public class PickWindow : MonoBehaviour
{
	public Action DismissAction;
}
