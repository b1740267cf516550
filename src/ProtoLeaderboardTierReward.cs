/*
 * Protobuf-net message linking a reward loot string to a rank percentile stored as a float.
 */
using ProtoBuf;

[ProtoDerivedFromData(246, typeof(ProtoData))]
[ProtoContract]
public class ProtoLeaderboardTierReward : ProtoData
{
	public ProtoLeaderboardTierReward()
	{
	}
	
	[ProtoMember(2, IsRequired = false)]
	public string leaderboardRewardLoot { get; set; }
	
	[ProtoMember(3, IsRequired = false)]
	public float leaderboardRankPercentile { get; set; }
}
