/*
 * An event definition: display flags, a start timestamp, a hero, a requirements expression, dialog
 * and story panel image names, HUD prefab, sorting and guide settings, plus nested modules and
 * rewards. The modules array is typed as ProtoGameEventModule, whose subclasses add their own
 * fields from tag 100 up.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract][ProtoDerivedFromData(250)]
public class ProtoGameEvent : ProtoData, ProtoHolidayData
{
	/// <summary>
	/// Declared before tags 2 and 3, but fields are matched by tag number when reading, so
	/// declaration order has no effect.
	/// </summary>
	[ProtoMember(4, IsRequired = false)]
	public bool showHud{get;set;}

	/// <summary>
	/// modules and rewards are public fields rather than properties; both arrays read as null, not
	/// empty, when absent from the data.
	/// </summary>
	[ProtoMember(2, IsRequired = false)]
	public ProtoGameEventModule[] modules;

	[ProtoMember(3, IsRequired = false)]
	public ProtoGameEventReward[] rewards;

	[ProtoMember(5, IsRequired = false)]
	public long startTimestamp{get;set;}

	[ProtoMember(6, IsRequired = false)]
	public string hero{get;set;}

	[ProtoMember(7, IsRequired = false)]
	public ProtoExpression requirementsExpression{get;set;}

	[ProtoMember(8, IsRequired = false)]
	public string tutorialDialog{get;set;}

	[ProtoMember(9, IsRequired = false)]
	public string introDialog{get;set;}

	[ProtoMember(10, IsRequired = false)]
	public string introDialogStoryPanelImage{get;set;}

	[ProtoMember(11, IsRequired = false)]
	public string hudPrefab{get;set;}

	[ProtoMember(12, IsRequired = false)]
	public string endingDialog{get;set;}

	[ProtoMember(13, IsRequired = false)]
	public string endingDialogStoryPanelImage{get;set;}

	[ProtoMember(14, IsRequired = false)]
	public bool endedSellItems{get;set;}

	[ProtoMember(15, IsRequired = false)]
	public bool hideInEventCenter{get;set;}

	[ProtoMember(16, IsRequired = false)]
	public string DLCBundleAndVersion{get;set;}

	[ProtoMember(17, IsRequired = false)]
	public string moduleSortMethod{get;set;}

	[ProtoMember(18, IsRequired = false)]
	public string guideFormat{get;set;}

	[ProtoMember(19, IsRequired = false)]
	public string weeklyChallengeWrapperQuest{get;set;}
}
