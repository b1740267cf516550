/*
 * Protobuf-net message for a leaderboard challenge: reward and task arrays, a start timestamp and
 * duration as longs, display texts and icon, a point cap and a bundle-and-version string.
 */
using ProtoBuf;

[ProtoContract]
[ProtoDerivedFromData(249, typeof(ProtoData))]
public class ProtoLeaderboard : ProtoData
{
	public ProtoLeaderboard()
	{
	}
	
	/// <summary>
	/// Nested messages; when the data lacks them these arrays stay null, since the constructor sets
	/// nothing.
	/// </summary>
	[ProtoMember(2, IsRequired = false)]
	public ProtoLeaderboardReward[] leaderboardRewards { get; set; }
	
	[ProtoMember(3, IsRequired = false)]
	public ProtoLeaderboardTask[] leaderboardTasks { get; set; }
	
	[ProtoMember(4, IsRequired = false)]
	public long leaderboardStartTimeStamp { get; set; }
	
	[ProtoMember(5, IsRequired = false)]
	public long leaderboardDuration { get; set; }
	
	[ProtoMember(6, IsRequired = false)]
	public string leaderboardChallengeTip { get; set; }
	
	[ProtoMember(7, IsRequired = false)]
	public string leaderboardToolTip { get; set; }
	
	[ProtoMember(8, IsRequired = false)]
	public string leaderboardIcon { get; set; }
	
	[ProtoMember(9, IsRequired = false)]
	public string leaderboardChallengeName { get; set; }
	
	[ProtoMember(10, IsRequired = false)]
	public string leaderboardChallengeType { get; set; }
	
	[ProtoMember(11, IsRequired = false)]
	public string leaderboardMOTDText { get; set; }
	
	[ProtoMember(12, IsRequired = false)]
	public long leaderboardMaxPoints { get; set; }
	
    /// <summary>
    /// The only field in this class marked IsRequired; the others are omitted from output when they
    /// hold defaults.
    /// </summary>
    [ProtoMember(13, IsRequired = true)]
    public string DLCBundleAndVersion { get; set; }
}
