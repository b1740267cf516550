using ProtoBuf;

/// <summary>
/// A quest of the data: it starts once its requirements hold and is complete once all its tasks
/// are done. runtimeState and completionCount are the player's, kept by SVQuestManager in the
/// save.
/// </summary>
[ProtoContract]
[ProtoDerivedFromData(202, typeof(ProtoData))]
public class ProtoQuest : ProtoData
{
	[ProtoMember(2, IsRequired = false)]
	public ProtoExpression requirements { get; set; }

	[ProtoMember(3, IsRequired = false)]
	public ProtoQuestTask[] tasks { get; set; }

	public ProtoQuestState runtimeState { get; set; }

	public int completionCount { get; set; }

	/// <summary>
	/// Whether the quest shows in the player's list: from its start to its completion.
	/// </summary>
	public bool visible
	{
		get { return runtimeState == ProtoQuestState.ACTIVE; }
	}
}
