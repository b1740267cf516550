/*
 * Shows a dialog telling the player that a holiday event has ended, and turns their leftover event
 * items into soft currency. Start calls HolidayManager.SellTimedEventItems with its flag true and
 * uses the result only to pick coin or no-coin wording. It then shows the holiday's hero and hooks
 * up the rewards button. A click calls the same method with false, spawns a currency doober when
 * anything was earned, and after a delay closes the dialog and marks the holiday finished.
 */
using UnityEngine;
using System.Collections;
using Wellezo.Core.Util;
using Wellezo.Zdk.ZLocalization;
using System.Collections.Generic;

public class HolidayExpiration : MonoBehaviour, IMotdData
{
	// Inspector links
	public GameObject DooberAnchor;
	public HeroLoadNode HeroAnchorTransform;
	public UILabel DescriptionText;
	public UILabel ButtonText;

	// Variables were set in the inspector
	public string holidayName;
	public string expirationTextNoCoin;
	public string expirationButtonTextNoCoin;
	public string expirationTextCoins;
	public string expirationButtonTextCoins;
	public SVButtonCallDelegate GetRewardsButton;

	private GameObject heroObject;
	private ProtoMotd m_motdData = null;
	private MotdMainDialog m_motdMainDialog = null;
		
	#region MOTD implementation

	public ProtoMotd MotdData
	{
		get
		{
			return m_motdData;
		}
		set
		{
			m_motdData = value;
		}
	}

	public MotdMainDialog MotdMainDialog
	{
		get
		{
			return m_motdMainDialog;
		}
		set
		{
			m_motdMainDialog = value;
		}
	}

	public bool AsynchronousLoad
	{
		get	
		{
			return false;
		}
	}

	/// <summary>
	/// Left empty; all setup runs in Start.
	/// </summary>
	public void InitMotd()
	{
	}

	#endregion

	// Use this for initialization
	public virtual void Start ()
	{	
		// Only run this if the game is actually running (This checks and makes sure that inside of the unity editor we won't run this code (as it will fail)
		if (!Application.isPlaying)
		{
			return;
		}
		
		// Evaluate if they have content to collect
		int softCurrencyEarned = SVSingletonBehaviour<HolidayManager>.Instance.SellTimedEventItems(holidayName,"holiday",true);		
		
		// A zero result takes the no-coin wording; otherwise the coin wording.
		if (softCurrencyEarned == 0)
		{
			// The inspector strings are keys into the "Dialogs" localization table, not display
			// text.
			this.DescriptionText.text = ZLoc.T("Dialogs", expirationTextNoCoin);
			this.ButtonText.text = ZLoc.T("Dialogs", expirationButtonTextNoCoin);
		}
		else
		{
			this.DescriptionText.text = ZLoc.T("Dialogs", expirationTextCoins);
			this.ButtonText.text = ZLoc.T("Dialogs", expirationButtonTextCoins);
		}
		
		// Setup up Hero
		ProtoHolidayData data = SVSingletonBehaviour<HolidayManager>.Instance.GetData<ProtoHolidayData>(holidayName);
		
		// Without holiday data no hero is shown, but the dialog still works.
		if (data != null)
		{
			SetupHero(data.hero);
		}
		else
		{
			SVDebugLog.SplunkLog("Holiday data invalid for holiday named " + holidayName,"","");
		}
		
		// Runs after both labels have new text, so any SVLabelFit resizes to the new wording.
		UpdateLabelFits();	
		
		// Subscribing is optional; with no button wired the dialog can still be collected through
		// OnCloseClick.
		if (GetRewardsButton != null) {
			GetRewardsButton.Clicked += OnGetRewardsClicked;
		}
	}
	
	protected void UpdateLabelFits() {
		SVLabelFit labelFit = this.DescriptionText.GetComponent<SVLabelFit>();
		
		if(labelFit != null) {
			labelFit.refresh();
		}
		
		labelFit = this.ButtonText.GetComponent<SVLabelFit>();
		
		if(labelFit != null) {
			labelFit.refresh();
		}
	}
	
	protected void SetupHero(string heroName)
	{
		// Grab ProtoHeroData
		ProtoHero HeroProtoData = SVProtoDatabase.GetDataByTypeAndId<ProtoHero>(heroName);
		
		if (HeroProtoData != null)
		{
			Debug.Log("HeroProtoData:" + HeroProtoData.visualUI);
			GameObject heroUIObj = SVSingletonBehaviour<HeroManager>.Instance.LoadHeroUIPrefab(HeroProtoData.visualUI);		
			// If the hero's UI prefab fails to load, the "yvette" hero is shown in its place.
			if (heroUIObj == null)
				{
					HeroProtoData = SVProtoDatabase.GetDataByTypeAndId<ProtoHero>("yvette");
				}
			
			if(HeroAnchorTransform != null)
			{
				// Set the hero pose and expression
				HeroAnchorTransform.SetHero(HeroProtoData.id, "idle_01", "wave");
			}
		}
		else
		{
			Debug.Log("HeroProtoData was null");
		}
	}
	
	protected void OnGetRewardsClicked(SVButtonCallDelegate dispatchingComponent) {
		
		// For a holidayName of "winter" the flag key is "winter_expired_rewarded"; any positive
		// value makes the click do nothing.
		int flag_value = GameInventoryManager.Instance.GetFlag(this.holidayName + "_expired_rewarded");
		
		if(flag_value > 0) {
			return;
		}
		
		SVSingletonBehaviour<StatManager>.Instance.TrackCount("game_actions", this.holidayName, "_", "collect", 1);
		
		// This call passes false, and its return value drives both the doober and the economy
		// tracking below.
		int softCurrencyEarned = SVSingletonBehaviour<HolidayManager>.Instance.SellTimedEventItems(this.holidayName, "holiday", false);
		
		if (softCurrencyEarned > 0) {
				
			string curType = (string)SVProtoDatabase.GetSetting("SoftCostCurrency");			
			// The -1 z offset places the doober in front of the anchor.
			Vector3 position = DooberAnchor.transform.position + new Vector3(0, 0, -1);
			GameObject doobLogo = SVUIManager.Instance.CreateDooberForResource(curType, softCurrencyEarned, position);			
			SVDoober doob = doobLogo.GetComponent<SVDoober>();			
			doob.transform.position = position;
			doob.PauseTime = .5f;
			doob.DisperseOnMap = false;
			doob.TextColor = new Color(0f, 0f, 0f);
			
			SVSingletonBehaviour<StatManager>.Instance.TrackEconomy(softCurrencyEarned, curType, "inflow", "promo", "complete", holidayName, null);
		}
		
		// Waits 3 seconds when a doober was spawned so it can play before the dialog closes;
		// otherwise closes at once.
		StartCoroutine(OnDoobersDoobered(softCurrencyEarned > 0 ? 3 : 0));
		
	}

	
	IEnumerator OnDoobersDoobered(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		
		if(this.MotdMainDialog != null)
		{
			// Closes the hosting MOTD dialog when one is set; otherwise closes only this panel.
			SVUIManager.Instance.CloseDialog(this.MotdMainDialog.gameObject);
		}
		else
		{
			SVUIManager.Instance.CloseDialog(gameObject);
		}
		
		HolidayManager.IsHolidayPopupUp = false;
		
		SVSingletonBehaviour<HolidayManager>.Instance.SetFinished(holidayName);				

	}
	
	/// <summary>
	/// Closing takes the same path as collecting, so rewards are paid out either way; null stands
	/// in for the dispatching button.
	/// </summary>
	private void OnCloseClick()
	{
		OnGetRewardsClicked(null);
	}
}
