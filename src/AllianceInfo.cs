using System.Collections.Generic;

/// <summary>
/// An alliance of players, with its members.
/// </summary>
public class AllianceInfo
{
	public List<AllianceMemberInfo> Members { get; set; }
}
