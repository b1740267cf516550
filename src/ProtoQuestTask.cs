using ProtoBuf;

/// <summary>
/// One task of a quest: it is done once its condition holds.
/// </summary>
[ProtoContract]
public class ProtoQuestTask
{
	[ProtoMember(1, IsRequired = false)]
	public string taskId { get; set; }

	[ProtoMember(2, IsRequired = false)]
	public ProtoExpression condition { get; set; }
}
