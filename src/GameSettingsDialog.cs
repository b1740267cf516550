using System;

/// <summary>
/// The player's settings screen; it raises OnDayNightSettingChanged when the player switches the
/// day/night effects.
/// </summary>
public static class GameSettingsDialog
{
	public static event Action<bool> OnDayNightSettingChanged;
}
