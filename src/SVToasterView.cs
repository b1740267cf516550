using UnityEngine;

/// <summary>
/// The parts of a toaster: its two lines, and for a buyout its cost and buy button.
/// </summary>
public class SVToasterView : MonoBehaviour
{
	public UILabel TopLabel;
	public UILabel BottomLabel;
	public UILabel CostLabel;
	public SVButtonCallDelegate BuyButton;
}
