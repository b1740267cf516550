/// <summary>
/// Where a module of a timed event stands at the overridden holiday clock.
/// </summary>
public enum ModuleStatus
{
	STATUS_INVALID,
	STATUS_NOT_STARTED,
	STATUS_ACTIVE,
	STATUS_COMPLETE,
	STATUS_ENDED,
	STATUS_EXPIRED
}
