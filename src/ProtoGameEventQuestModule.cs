/*
 * Adds quest settings to the base event module: the quest list text, a chain background image and
 * a repeat flag, all tagged from 100.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract][ProtoDerivedFromData(253, typeof(ProtoGameEventModule))]
public class ProtoGameEventQuestModule : ProtoGameEventModule
{
	[ProtoMember(100, IsRequired = false)]
	public string quests{get;set;}

	[ProtoMember(101, IsRequired = false)]
	public string questChainBackgroundImage{get;set;}

	[ProtoMember(102, IsRequired = false)]
	public bool repeatableQuests{get;set;}
}
