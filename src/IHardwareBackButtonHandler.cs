/// <summary>
/// A screen that handles the device's back button itself.
/// </summary>
public interface IHardwareBackButtonHandler
{
	void OnHardwareBackButtonPressed(ref BackButtonFlags flags);
}
