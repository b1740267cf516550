/*
 * Shows a reward dialog for a loot dictionary, choosing one of three layouts from the first one or
 * two entries with a positive count: a hero model, a high-resolution mill icon, or one or two loot
 * icons with amounts. Labels are filled from localization keys built from the reward type and the
 * first item's name. The continue path, reached by the button or the back key and guarded against
 * running twice, opens the market on the matching category when no close action was given,
 * broadcasts a close message and closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wellezo.Zdk.ZLocalization;
using UnityEngine;

using Wellezo.Core.Util;

public class Spring2014ProgressCompletionDialog : SVDialog, IHardwareBackButtonHandler
{
	[Serializable]
	public class RewardIconProperties
	{
		public UISprite RewardIcon;
		public UILabel AmountLabel;
	}

	public string holidayName;

	public GameObject ContentA;
	public GameObject ContentB;
	public GameObject ContentC;

	public UIButton ActionButton;
	public UILabel ActionLabel;

	public UILabel CompletionLabel;
	public UILabel CollectLabel;

	public GameObject HeroContainer;

	public RewardIconProperties RewardIcon;
	public RewardIconProperties RewardIcon1;
	public RewardIconProperties RewardIcon2;

	private System.Action _action;
	private SODictionary<int> _loot;
	private bool _closeInitiated = false;

	public void Setup(SODictionary<int> loot, System.Action action)
	{
		this._loot = loot;
		this._closeInitiated = false;

		// The action is stored as CloseDelegate; a null value later makes the continue path open
		// the market.
		this.CloseDelegate = action;

		this.ContentA.SetActive(false);
		this.ContentB.SetActive(false);
		this.ContentC.SetActive(false);

		// Positive entries are kept in enumeration order; foundKeys[0] needs at least one, or the
		// List indexer throws.
		SODictionary<int> filteredItems = new SODictionary<int>();
		List<string> foundKeys = new List<string>();

		foreach(KeyValuePair<string, int> kvp in this._loot)
		{
			if( kvp.Value > 0 )
			{
				filteredItems.Add(kvp.Key, kvp.Value);
				foundKeys.Add(kvp.Key);
			}
		}

		// Only the first two positive entries are shown; any further ones are ignored.
		IProtoItem mainItem = SVProtoDatabase.GetDataByTypeAndId<IProtoItem>(foundKeys[0]);
		IProtoItem subItem = null;
		if( foundKeys.Count > 1 )
		{
			subItem = SVProtoDatabase.GetDataByTypeAndId<IProtoItem>(foundKeys[1]);
		}

		string rewardType = string.Empty;

		if (mainItem != null)
		{
			// The proto type of the first entry alone picks the layout, with hero checked first,
			// then mill, and anything else treated as plain loot.
			if (mainItem is ProtoRoyal)
			{
				this.ContentB.SetActive(true);
				rewardType = "hero";

				ProtoHero hero = SVProtoDatabase.GetDataByTypeAndId<ProtoHero>(((ProtoRoyal)mainItem).hero);
				this.SetHeroPrefab(hero.visualUI);
			}
			else if (mainItem is ProtoMill)
			{
				rewardType = "egg";
				this.ContentA.SetActive(true);
				string imageName = mainItem.icon;
				// This drops the last five characters, so X_icon becomes X and then X_HIRES_icon;
				// an icon name shorter than five characters would throw.
				imageName = imageName.Substring(0, imageName.Length - 5); // Remove _icon
				imageName = imageName + "_HIRES_icon";
				UIHelper.SetIcon(imageName, this.RewardIcon.RewardIcon);

				// Scale the Egg down to be 50%
				Vector3 scale = this.RewardIcon.RewardIcon.transform.localScale;
				// The scale is halved relative to the icon's current scale, not set to a fixed
				// size.
				float scaleDown = 0.5f;
				this.RewardIcon.RewardIcon.transform.localScale = new Vector3(scale.x * scaleDown, scale.y * scaleDown, scale.z * scaleDown);
				this.RewardIcon.AmountLabel.gameObject.SetActive(false);
			}
			else
			{
				rewardType = "loot";
				if (subItem != null)
				{
					this.ContentC.SetActive(true);
					UIHelper.SetIcon(mainItem.icon, this.RewardIcon1.RewardIcon);
					UIHelper.SetIcon(subItem.icon, this.RewardIcon2.RewardIcon);

					int amountToAdd = filteredItems[foundKeys[0]];
					int amountToAdd2 = filteredItems[foundKeys[1]];

					this.RewardIcon1.AmountLabel.text = "x" + amountToAdd;
					this.RewardIcon2.AmountLabel.text = "x" + amountToAdd2;

					// A count of 1 hides its label, while a count of 3 shows x3.
					this.RewardIcon1.AmountLabel.gameObject.SetActive(amountToAdd > 1);
					this.RewardIcon2.AmountLabel.gameObject.SetActive(amountToAdd2 > 1);
				}
				else
				{
					this.ContentA.SetActive(true);
					UIHelper.SetIcon(mainItem.icon, this.RewardIcon.RewardIcon);

					int amountToAdd = filteredItems[foundKeys[0]];
					this.RewardIcon.AmountLabel.text = "x" + amountToAdd;
					this.RewardIcon.AmountLabel.gameObject.SetActive(amountToAdd > 1);
				}
			}

			// Keys follow the pattern Dialogs.Spring2014ProgressCompletion_hero_completionText,
			// with itemName substituted in; each of the three labels is optional.
			SODictionary<object> customTermsDictionary = new SODictionary<object>()
			{
				{ "itemName", (mainItem as ProtoData).GetItemName() }
			};

			if(this.CompletionLabel != null)
			{
				this.CompletionLabel.text = ZLoc.T(
					"Dialogs.Spring2014ProgressCompletion_" + rewardType + "_completionText",
					customTermsDictionary.ToDictionary(k => k.Key, k => k.Value));
			}
			if(this.CollectLabel != null)
			{
				this.CollectLabel.text = ZLoc.T(
					"Dialogs.Spring2014ProgressCompletion_" + rewardType + "_collectText",
					customTermsDictionary.ToDictionary(k => k.Key, k => k.Value));
			}
			if(this.ActionLabel != null)
			{
				this.ActionLabel.text = ZLoc.T(
					"Dialogs.Spring2014ProgressCompletion_" + rewardType + "_collectButton",
					customTermsDictionary.ToDictionary(k => k.Key, k => k.Value));
			}
		}
	}

	private void SetHeroPrefab(string path)
	{
		GameObject prefab = SVAssetManager.Load<GameObject>(path);

		if (prefab != null)
		{
			GameObject hero = (GameObject)GameObject.Instantiate(prefab);

			if (hero != null)
			{
				// The hero is parented first, then its local position and scale are reset so it
				// sits centred at unit scale in the container.
				hero.transform.parent = this.HeroContainer.transform;
				hero.transform.localPosition = Vector3.zero;
				hero.transform.localScale = Vector3.one;

				HeroUIBehavior ui = hero.GetComponent<HeroUIBehavior>();
				ui.Setup("idle_01", new string[] { "celebrate" });
			}
		}
	}

	public void SetupBonusHero(string heroName)
	{
		// This shows the hero layout directly, without going through loot.
		this.ContentB.SetActive(true);

		ProtoHero hero = SVProtoDatabase.GetDataByTypeAndId<ProtoHero>(heroName);
		this.SetHeroPrefab(hero.visualUI);
	}

	private void OnContinueButtonClick()
	{
		// The guard makes the button and the back key together run the close work once.
		if (this._closeInitiated == false)
		{
			this._closeInitiated = true;

			string mainItemId = string.Empty;

			// The first positive entry is taken here, whereas the egg hatch icon uses the last
			// one.
			foreach (KeyValuePair<string, int> kvp in this._loot)
			{
				if (kvp.Value > 0)
				{
					mainItemId = kvp.Key;
					break;
				}
			}

			SVEngineNotifications.RaiseSound("sndQuestComplete", true);

			// The market opens only when no close action was supplied, and only for mill or royal
			// items, each on its own category.
			if( this.CloseDelegate == null )
			{
				IProtoItem item = SVProtoDatabase.GetDataByTypeAndId<IProtoItem>(mainItemId);
				if( item is ProtoMill || item is ProtoRoyal )
				{
					Market market = SVUIManager.Instance.OpenCustomDialog<Market>();
					if( item is ProtoMill )
					{
						market.SetCategoryByCategoryId("Mills");
					}
					else
					{
						market.SetCategoryByCategoryId("Specials");
					}
				}
			}

			SVUIManager.Instance.SendMessageToUIScreens("Spring2014CloseCollectionDialog", SendMessageOptions.DontRequireReceiver);
			
			SVUIManager.Instance.CloseDialog(gameObject);
		}
	}

	public void OnHardwareBackButtonPressed(ref BackButtonFlags flags)
	{
		flags.BackButtonEnabled = true;
		// CloseDialogInEngine is false because OnContinueButtonClick closes the dialog itself
		// after its market and message side effects.
		flags.CloseDialogInEngine = false;

		OnContinueButtonClick();
	}
}
