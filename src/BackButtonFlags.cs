/// <summary>
/// What a screen makes of a press of the device's back button: whether the press counts, and
/// whether the screen is then closed for it.
/// </summary>
public struct BackButtonFlags
{
	public bool BackButtonEnabled;
	public bool CloseDialogInEngine;
}
