/*
 * Protobuf-net message pairing a required lapsed-days lower bound with a required reward amount.
 */
using ProtoBuf;

[ProtoDerivedFromData(233, typeof(ProtoData))]
[ProtoContract]
public class ProtoWelcomeBackRewards : ProtoData
{
    [ProtoMember(2, IsRequired = true)]
    public int LapsedDaysLowerBound;

    [ProtoMember(3, IsRequired = true)]
    public int RewardAmount;
}
