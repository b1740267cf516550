/*
 * Drives the spring event HUD bar, which shows one slot per progress item: filled and white when
 * that item is unlocked or placed, black otherwise, plus reward starbursts when the reward hero
 * can be collected. Setup and each SpinComplete event for this event name redraw both; the
 * subscription is taken in Start and dropped in OnDestroy. A tap on the bar opens the intro
 * dialog, the market's Specials tab, or a one-time queued Scorch dialog before falling through to
 * the base handler.
 */
using System;
using UnityEngine;

using Wellezo.Zdk.ZLocalization;

public class Spring2014Hud : HolidayHud
{
	[Serializable]
	public class RewardIconProperties
	{
		public GameObject StarburstOrange;
		public GameObject StarburstBlue;
		public UISprite RewardSprite;
	}

	[Serializable]
	public class ProgressIconProperties
	{
		public GameObject FillObj;
		public UISprite ProgressItemSprite;
	}

	public RewardIconProperties rewardIcon;
	public ProgressIconProperties[] progressIcons;
	public string[] progressItemNames;
	public string rewardItemName;

	public string holidayBuildingName;

	protected override void Start()
	{
		base.Start();
		SVGameNotifications.SpinComplete += SpinCompleteHandler;
	}

	public override void Setup(string eventName)
	{
		// UpdateSlot indexes the two arrays in parallel but checks bounds against
		// progressItemNames only; on a mismatch nothing is drawn.
		if (progressIcons.Length != progressItemNames.Length)
		{
			Debug.LogError("Spring2014Hud: number of icons must be the same as number of item names!");
			return;
		}

		UpdateProgress();
		UpdateStarburst();

		UIHelper.SetIcon("hero_hyacinth_icon", rewardIcon.RewardSprite);
	}

	private void SpinCompleteHandler(string featureName, string itemWon, int bucket)
	{
		// The feature name is matched without regard to case, and spins for other features are
		// ignored.
		if( featureName.ToLower() == eventName.ToLower())
		{
			UpdateProgress();
			UpdateStarburst();
		}
	}

	/// <summary>
	/// This empty override keeps the base per-frame Update from running, so redraws come only from
	/// Setup and spin events.
	/// </summary>
	protected override void Update()
	{
	}

	protected override void OnDestroy()
	{
		SVGameNotifications.SpinComplete -= SpinCompleteHandler;

		base.OnDestroy();
	}

	protected override void UpdateProgress()
	{
		string flagName = eventName + "_progress_locked";

		// A stored value of 0 means unlocked and any other value means locked; the flag is
		// rewritten as 1 or 0 only when it disagrees with Locked.
		bool lockedBoolValue =
			(GameInventoryManager.Instance.GetFlag(flagName) == 0)
			? false
			: true;
		if( lockedBoolValue != Locked)
		{
			GameInventoryManager.Instance.SetFlag(flagName, (Locked ? 1 : 0));
		}

		SetVisible(!Locked);

		if (LevelLockGroup != null)
		{
			// The level lock group is hidden whatever the lock state is.
			LevelLockGroup.SetActive(false);
		}

		SetProgress();
	}

	private void UpdateStarburst()
	{
		bool canCollect = SVSingletonBehaviour<Spring2014Manager>.Instance.CanCollectRewardHero(this.rewardItemName);

		this.rewardIcon.StarburstBlue.SetActive(canCollect);
		this.rewardIcon.StarburstOrange.SetActive(canCollect);
	}

	private void UpdateSlot(int slotIndex)
	{
		if (slotIndex < 0 || slotIndex >= progressItemNames.Length)
		{
			Debug.LogError("Spring2014Hud: invalid slot index passed to UpdateSlot");
			return;
		}

		ProtoMill proto = SVProtoDatabase.GetDataByTypeAndId<ProtoMill>(progressItemNames[slotIndex]);
		progressIcons[slotIndex].ProgressItemSprite.atlas = SVUIManager.Instance.GetAtlasForSpriteName(proto.icon);
		progressIcons[slotIndex].ProgressItemSprite.spriteName = proto.icon;
		progressIcons[slotIndex].ProgressItemSprite.MakePixelPerfect();

		// Unlocked or placed items get their fill shown and a full white tint; any other item gets
		// a black tint with its fill hidden.
		progressIcons[slotIndex].FillObj.SetActive(SVSingletonBehaviour<Spring2014Manager>.Instance.HasUnlockedOrPlacedItem(proto));
		if( SVSingletonBehaviour<Spring2014Manager>.Instance.HasUnlockedOrPlacedItem(proto) == false )
		{
			progressIcons[slotIndex].ProgressItemSprite.color = Color.black;
		}
		else
		{
			progressIcons[slotIndex].ProgressItemSprite.color = new Color(1f, 1f, 1f, 1f);
		}
	}

	private void SetProgress()
	{
		// While the bar is locked, slots are not redrawn.
		if (Locked)
		{
			return;
		}

		for (int i = 0; i < progressItemNames.Length; i++)
		{
			UpdateSlot(i);
		}
	}

	protected override void ActiveHudTap()
	{
		DialogManager dialogManager = SVSingletonBehaviour<DialogManager>.Instance;
		if (dialogManager == null)
		{
			return;
		}
		// The dialog is queued through DialogManager rather than opened at once, and the earlier
		// null check keeps the captured manager usable inside the lambda.
		SVSingletonBehaviour<DialogManager>.Instance.Add( () => {
			Spring2014CollectionDialog dlg = dialogManager.OpenCustomDialog<Spring2014CollectionDialog>();
			if (dlg != null)
			{
				dlg.Setup();
			}
		});
	}

	protected override void OnTapBar()
	{
		SVSingletonBehaviour<StatManager>.Instance.TrackCount("hud_clicks", this.eventName + "_bar", "click", 1);

		// The checks run in order: without the holiday building the intro is shown; a collectible
		// reward hero opens Specials; each of these returns early.
		if (SVEntitiesManager.GetWorldEntitiesByProtoId(this.holidayBuildingName).Count == 0)
		{
			SVSingletonBehaviour<HolidayManager>.Instance.ShowIntroDialog(eventName);
			return;
		}

		if( SVSingletonBehaviour<Spring2014Manager>.Instance.CanCollectRewardHero(this.rewardItemName) == true )
		{
			Market market = SVUIManager.Instance.OpenCustomDialog<Market>();
			market.SetCategoryByCategoryId("Specials");
			return;
		}
		else
		{
			if( SVEntitiesManager.GetWorldEntitiesByProtoId(this.rewardItemName).Count > 0 )
			{
				if( SVSingletonBehaviour<Spring2014Manager>.Instance.IsInBonusHeroMarketingExperiment() )
				{
					if( SVSingletonBehaviour<SVLevelManager>.Instance.Level >= Spring2014Manager.REDDRAGON_MINIMUM_LEVEL )
					{
						string scorchSeenFlag = "spring2014_seen_scorch_intro";
						// The flag is set before the dialog is queued, so the Scorch dialog
						// appears only once per flag, and only when the reward is placed, the
						// experiment is active and the level is high enough.
						if( GameInventoryManager.Instance.GetFlag(scorchSeenFlag) == 0 )
						{
							GameInventoryManager.Instance.SetFlag(scorchSeenFlag, 1);
							SVSingletonBehaviour<DialogManager>.Instance.Add( () => {
								SVUIManager.Instance.OpenCustomDialog<Spring2014ScorchDialog>();
							});
						}
					}
				}
			}
		}

		// The base handler runs only when neither early return was taken.
		base.OnTapBar();
	}
}
