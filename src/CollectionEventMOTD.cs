/*
 * Shows a message-of-the-day card for a collection event. In play mode, Start fills the hero nodes
 * and reward icon from the event's data, hooks up the call-to-action button and records a view. A
 * CTA click records a click and closes the parent dialog, or this card when there is none. It then
 * opens the collection dialog, a quest dialog or a market category, depending on MarketTabToOpen.
 */
using System;
using UnityEngine;

public class CollectionEventMOTD : MonoBehaviour, IMotdData {
	public SVButtonCallDelegate CTAButton;
	public string eventName;
	public HeroLoadNode[] HeroNodes;
	public UISprite RewardItemSprite;
	public string MarketTabToOpen;

	#region IMotdData Implementation

	public ProtoMotd MotdData {
		get;
		set;
	}

	public MotdMainDialog MotdMainDialog {
		get;
		set;
	}

	public bool AsynchronousLoad {
		get { return false; }
	}

	#endregion

	public void InitMotd() {}

	public void Start() {
		// Outside play mode, such as in the editor, nothing is set up or tracked.
		if (!Application.isPlaying) {
			return;
		}
		SetupHeroes();
		if (CTAButton != null) {
			CTAButton.Clicked += OnCTAClicked;
		}
		// track the view
		SVSingletonBehaviour<StatManager>.Instance.TrackCount("hud_clicks", "motd", this.eventName, "view", 1);
	}

	private void SetupHeroes() {
		var data = SVSingletonBehaviour<CollectionEventManager>.Instance.GetData<ProtoCollectionEventData>(this.eventName);
		if (!String.IsNullOrEmpty(data.hero)) {
			// Only the first node receives the event hero, so HeroNodes needs at least one entry
			// whenever a hero is set; every node is shown either way.
			HeroNodes[0].SetHero(data.hero, "idle_01", "wave");
		}
		foreach (var node in HeroNodes) {
			node.ShowHero();
		}
		if (this.RewardItemSprite != null) {
			var rewardItem = SVProtoDatabase.GetDataByTypeAndId<IProtoItem>(SVSingletonBehaviour<CollectionEventManager>.Instance.GetRewardName(this.eventName));
			// Royal rewards leave the sprite unchanged.
			if (rewardItem as ProtoRoyal == null) {
				UIHelper.SetIcon(rewardItem.icon, this.RewardItemSprite);
			}
		}
	}

	private void OnCTAClicked(SVButtonCallDelegate dispatchingComponent) {
		// track the CTA click event
		SVSingletonBehaviour<StatManager>.Instance.TrackCount("game_actions", eventName, "_", "cta clicked", 1);
		if (this.MotdMainDialog != null) {
			SVUIManager.Instance.CloseDialog(this.MotdMainDialog.gameObject, false);
		} else {
			SVUIManager.Instance.CloseDialog(this.gameObject, false);
		}
		if (this.MarketTabToOpen == "CollectionDialog") {
			// The collection dialog is queued through DialogManager instead of being opened at
			// once.
			SVSingletonBehaviour<DialogManager>.Instance.Add (() => {
				var dialog = SVSingletonBehaviour<DialogManager>.Instance.OpenCustomDialog<CollectionEventDialog>();
				if (dialog != null) {
					dialog.Setup();
				}
			});
		} else if (this.MarketTabToOpen.Contains("Quest:")) {
			// The quest id is the text after the first colon, so "Quest:abc" gives "abc".
			var questId = this.MarketTabToOpen.Substring(this.MarketTabToOpen.IndexOf(':')+1);
			var questMgr = SVSingletonBehaviour<SVQuestManager>.Instance;
			var quest = questMgr.GetQuest(questId);
			// A missing or hidden quest opens nothing.
			if (quest != null && quest.visible) {
				questMgr.ShowDialog(quest, null);
			}
		} else {
			// Any other value is taken as a market category id.
			var market = SVUIManager.Instance.OpenCustomDialog<Market>();
			market.SetCategoryByCategoryId(this.MarketTabToOpen);
		}
	}

	private void OnCloseClick() {
		if (this.MotdMainDialog != null) {
			this.MotdMainDialog.DismissCardNow(this);
		} else {
			SVUIManager.Instance.CloseDialog(this.gameObject, false);
		}
	}
}
