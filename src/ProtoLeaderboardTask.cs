/*
 * Protobuf-net message for one leaderboard task: a task type string plus one string and one int
 * parameter that this class does not interpret.
 */
using ProtoBuf;

[ProtoContract]
[ProtoDerivedFromData(248, typeof(ProtoData))]
public class ProtoLeaderboardTask : ProtoData
{
	public ProtoLeaderboardTask()
	{
	}
	
	[ProtoMember(2, IsRequired = false)]
	public string leaderboardTaskType { get; set; }
	
	[ProtoMember(3, IsRequired = false)]
	public string leaderboardSParam { get; set; }
	
	[ProtoMember(4, IsRequired = false)]
	public int leaderboardIParam { get; set; }
}
