/*
 * Sends analytics events to Facebook when game and platform events fire. Start subscribes one
 * handler to each event and OnDestroy removes the same handlers, so the static events stop calling
 * a destroyed instance. Each handler logs a fixed standard event name.
 */
using UnityEngine;

using Economy;

public class FacebookEventManager : SVSingletonBehaviour<FacebookEventManager>
{
	void Start()
	{
		SVEntityChunkManager.LoadAddedEntitiesComplete += LogLaunchEvent;
		SVGameNotifications.FTUEComplete += LogTutorialComplete;

		SVEngineNotifications.Authenticate += LogRegistrationComplete;
		
		Wellezo.Zdk.GameMECOManager.OnPurchaseIAPProductCallback += LogPurchase;
	}
	
	void OnDestroy()
	{
		SVEntityChunkManager.LoadAddedEntitiesComplete -= LogLaunchEvent;
		SVGameNotifications.FTUEComplete -= LogTutorialComplete;
		
		SVEngineNotifications.Authenticate -= LogRegistrationComplete;
		
		Wellezo.Zdk.GameMECOManager.OnPurchaseIAPProductCallback -= LogPurchase;
	}
	
	//----------------------------------------------------------------

	private void LogLaunchEvent()
	{
		Wellezo.Zdk.FacebookAuth.LogEvent("fb_mobile_activate_app");
	}
	
	private void LogTutorialComplete()
	{
		Wellezo.Zdk.FacebookAuth.LogEvent("fb_mobile_tutorial_completion");
	}
	
	private void LogRegistrationComplete(Wellezo.Zdk.WellezoUsersession session, bool autoFlag)
	{
		Wellezo.Zdk.FacebookAuth.LogEvent("fb_mobile_complete_registration");
	}
	
	private void LogPurchase(bool success, string skuId, RealMoneyPurchase purchaseData)
	{
		// Failed purchases and purchases without data are skipped, and only the item price is
		// logged, cast to float.
		if (success && purchaseData != null)
		{
			Wellezo.Zdk.FacebookAuth.LogPurchase((float)purchaseData.ItemPrice.Value);
		}
	}
}
