/*
 * An evolution option with a percentage, a prefab name and an evolution id, nested in
 * ProtoMultiTend.evolutions.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract][ProtoDerivedFromData(271)]
public class ProtoMultiTendEvolve : ProtoData
{
	[ProtoMember(2, IsRequired = false)]
	public float percentage{get;set;}

	[ProtoMember(3, IsRequired = false)]
	public string prefabName{get;set;}

	[ProtoMember(4, IsRequired = false)]
	public string evolutionId{get;set;}
}
