/*
 * Opens event UI when the building is tapped during its active collection event: the tap is
 * counted in stats, then the market opens on Specials if a reward hero can be collected, otherwise
 * the event's configured dialog is shown.
 */
using UnityEngine;

public class CollectionEventBuildingBehavior : SVTouchBehavior 
{
	public string eventName = null;
	
	public override bool OnTouch (SVGestureEvent gesture)
	{
		// Returning true consumes the tap; other gestures or inactive events return false.
		if(gesture is SVTapEvent && SVSingletonBehaviour<CollectionEventManager>.Instance.IsActive(eventName))
		{
			SVSingletonBehaviour<StatManager>.Instance.TrackCount("hud_clicks", eventName + "_building","click", 1);
			if(SVSingletonBehaviour<CollectionEventManager>.Instance.CanCollectRewardHero(eventName))
			{
				var market = SVUIManager.Instance.OpenCustomDialog<Market>();
				market.SetCategoryByCategoryId("Specials");
				return true;
			}
			ShowCollectionDialog();
			return true;
		}
		return false;
	}
	
	protected void ShowCollectionDialog()
	{
		ProtoCollectionEventData collectionData = SVSingletonBehaviour<CollectionEventManager>.Instance.GetData<ProtoCollectionEventData>(eventName);
		// Events without a dialog prefab show nothing.
		if( string.IsNullOrEmpty( collectionData.dialogPrefab))
			return;
		
		
		GameObject dialogObject = SVSingletonBehaviour<DialogManager>.Instance.OpenDialogByName(collectionData.dialogPrefab);
		if(dialogObject != null)
		{
			CollectionEventDialog collectionEventDialogProps = dialogObject.GetComponent<CollectionEventDialog>();
			if(collectionEventDialogProps != null)
				collectionEventDialogProps.Setup();
		}
	}
}
