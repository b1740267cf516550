using ProtoBuf;

/// <summary>
/// The reward given to a player who comes back through an app-to-user message.
/// </summary>
[ProtoContract]
[ProtoDerivedFromData(235, typeof(ProtoData))]
public class ProtoA2URewards : ProtoData
{
	[ProtoMember(2, IsRequired = false)]
	public string RewardItemName { get; set; }

	[ProtoMember(3, IsRequired = false)]
	public int RewardAmount { get; set; }
}
