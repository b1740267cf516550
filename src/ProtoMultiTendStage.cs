/*
 * Pairs a stage number with a prefab name for ProtoMultiTend.stages.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract][ProtoDerivedFromData(260)]
public class ProtoMultiTendStage : ProtoData
{
	[ProtoMember(2, IsRequired = false)]
	public int stage{get;set;}

	[ProtoMember(3, IsRequired = false)]
	public string prefabName{get;set;}
}
