/*
 * Protobuf-net message pairing a leaderboard tier name with the array of tier rewards for that
 * tier.
 */
using ProtoBuf;

[ProtoContract]
[ProtoDerivedFromData(247, typeof(ProtoData))]
public class ProtoLeaderboardReward : ProtoData
{
	public ProtoLeaderboardReward()
	{
	}
	
	[ProtoMember(2, IsRequired = false)]
	public string leaderboardTier { get; set; }
	
	[ProtoMember(3, IsRequired = false)]
	public ProtoLeaderboardTierReward[] leaderboardTierRewards { get; set; }
}
