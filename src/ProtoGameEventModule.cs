/*
 * Base settings shared by event modules: an id, rewards, requirement and expiration expressions, a
 * length in seconds, intro and ending dialogs with story panel images, card and HUD prefabs,
 * icons, guide tips and an early-unlock item and amount. Unlike the other records here it does not
 * derive from ProtoData and numbers its tags from 1.
 */
using UnityEngine;
using ProtoBuf;

/// <summary>
/// Subclasses number their own tags from 100, so members added here must keep their tags below 100.
/// </summary>
[ProtoContract]
public class ProtoGameEventModule
{
	[ProtoMember(1, IsRequired = false)]
	public string moduleId;

	[ProtoMember(2, IsRequired = false)]
	public ProtoGameEventReward[] rewards;

	[ProtoMember(3, IsRequired = false)]
	public ProtoExpression requirementsExpression{get;set;}

	/// <summary>
	/// Reads as 0 when absent from the data.
	/// </summary>
	[ProtoMember(4, IsRequired = false)]
	public int lengthInSeconds{get;set;}

	[ProtoMember(5, IsRequired = false)]
	public string introDialog{get;set;}

	[ProtoMember(6, IsRequired = false)]
	public string introDialogStoryPanelImage{get;set;}

	[ProtoMember(7, IsRequired = false)]
	public string moduleCardPrefab{get;set;}

	[ProtoMember(8, IsRequired = false)]
	public string hudPrefab{get;set;}

	[ProtoMember(9, IsRequired = false)]
	public string endingDialog{get;set;}

	[ProtoMember(10, IsRequired = false)]
	public string endingDialogStoryPanelImage{get;set;}

	[ProtoMember(11, IsRequired = false)]
	public string moduleIcon{get;set;}

	[ProtoMember(12, IsRequired = false)]
	public string guideTipIcons{get;set;}

	[ProtoMember(13, IsRequired = false)]
	public string guideTips{get;set;}

	[ProtoMember(14, IsRequired = false)]
	public ProtoExpression expirationExpression{get;set;}

	[ProtoMember(15, IsRequired = false)]
	public string earlyUnlockItem{get;set;}

	[ProtoMember(16, IsRequired = false)]
	public int earlyUnlockAmount{get;set;}

	[ProtoMember(17, IsRequired = false)]
	public string DLCBundleAndVersion{get;set;}

	/// <summary>
	/// Defaults to false when absent, so the story panel is not flagged unless the data sets it.
	/// </summary>
	[ProtoMember(18, IsRequired = false)]
	public bool ShowStoryPanelWhenCompleted{get;set;}
}
