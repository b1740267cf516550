/*
 * Shows the rewards of a story book's loot table as dropping cells, and credits them once the
 * player has tapped every cell. Setup stores the story and callback, reads the reward entries and
 * hides the hint. The first Update after Setup builds up to eight reward cells. Update then polls
 * the cells each frame: first until every drop has landed, then until each cell has been tapped
 * and has flown off. At that point the capped set of entries is credited to inventory, the
 * completion callback runs and the dialog closes, while the hardware back button stays refused
 * throughout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Wellezo.Zdk.ZLocalization;

public class HallOfHeroesCollectDialog : MonoBehaviour, IHardwareBackButtonHandler
{
	public GameObject RewardGroup;
	public GameObject RewardCell;
	public SVLocLabel HintLabel;
	
	private const string kLogGroup = "HallOfHeroesCollectDialog";
	/// <summary>
	/// Caps both how many cells are built and how many entries are credited, so eleven loot entries
	/// would show and credit eight.
	/// </summary>
	private const int maxRewards = 8;
	
	private ProtoStoryBook _story = null;
	private List<HallOfHeroesCollectReward> _rewardControllers;
	private Action _onComplete = null;
	
	/*=========================================================================================*
	 * Event handling
	 *=========================================================================================*/	
	// Hall of Heroes is opened
	public static event Action OnHallOfHeroesCollectOpen;	
	public static void RaiseHallOfHeroesCollectOpen()
	{
		if (OnHallOfHeroesCollectOpen != null)
		{
			OnHallOfHeroesCollectOpen();
		}		
	}
	
	private void Awake()
	{
	  this.GetComponent<SVDialog>().AnimateOnOpen = true;
		this.GetComponent<SVDialog>().AnimateOnClose = true;
	}

	private void Start()
	{
	}

	/// <summary>
	/// Must run before the first Update, because the OPENING state calls PopRewards, which reads
	/// the _rewards filled here.
	/// </summary>
	public void Setup(ProtoStoryBook story, Action onComplete)
	{
		_story = story;
		_onComplete = onComplete;
		_state = State.OPENING;

		// Nothing is credited at this point; the entries are credited only in Update's
		// COLLECT_REWARDS case.
		_rewards = SVSingletonBehaviour<LootTableManager>.Instance.PeekDoobers(_story.lootTableId, null);
		
		// Make sure this is empty
		UIHelper.DestroyPlaceholders(gameObject);
		
		// Turn off the hint label for now
		HintLabel.gameObject.SetActive(false);
		
		RaiseHallOfHeroesCollectOpen();
	}
	
	private void PopRewards()
	{
		_rewardControllers = new List<HallOfHeroesCollectReward>();
		if (RewardGroup != null && _rewards.Count > 0)
		{
			// The layout child is chosen by the reward count, capped at maxRewards, so three
			// rewards use child 3 and its slots 1 to 3.
			GameObject rewardGroup = UIHelper.GetChildByNumber(RewardGroup, Mathf.Min(maxRewards, _rewards.Count));
			
			if (rewardGroup != null)
			{
				int i = 0;
				foreach (var pair in _rewards)
				{
					GameObject parent = UIHelper.GetChildByNumber(rewardGroup, i + 1);
					GameObject cell = UnityEngine.Object.Instantiate(RewardCell) as GameObject;
					cell.transform.parent = parent.transform;
					cell.transform.localPosition = Vector3.zero;
					cell.transform.localRotation = Quaternion.identity;
					cell.transform.localScale = Vector3.one;
					
					HallOfHeroesCollectReward cellController = cell.GetComponent<HallOfHeroesCollectReward>();
					
					var itemName = pair.Key;
					var amount = pair.Value;
					// This point mirrors the slot's x position and sits 200 units down; the other
					// point is the slot's own origin.
					Vector3 end = new Vector3(-parent.transform.localPosition.x, -200f, 0f);
					Vector3 start = Vector3.zero;
					
					cellController.Setup(itemName, amount, end, start);
					
					_rewardControllers.Add(cellController);
					
					if (++i >= maxRewards)
					{
						break;
					}
				}
			}
		}
	}
	
	private Dictionary<string, int> _rewards = null;
	
	private enum State
	{
		OPENING,
		DROPPING_REWARDS,
		COLLECT_REWARDS,
		CLOSING,
	}
	
	private State _state = State.OPENING;

	/// <summary>
	/// Advances one step per frame, and each polling state moves on only when every cell controller
	/// reports the same condition.
	/// </summary>
	private void Update()
	{
		switch (_state)
		{
			case State.OPENING:
				PopRewards();
				_state = State.DROPPING_REWARDS;
				break;
			
			case State.DROPPING_REWARDS:
				// With no rewards, or no RewardGroup, the list is empty, so this check and the
				// collect check both pass at once and the dialog closes without crediting
				// anything.
				bool canCollect = true;
				foreach (var rewardController in _rewardControllers)
				{
					if (!rewardController.ReadyToCollect)
					{
						canCollect = false;
						break;
					}
				}
				
				if (canCollect)
				{
					// Turn the hint label back on
					HintLabel.gameObject.SetActive(true);

					_state = State.COLLECT_REWARDS;
				}
				
				break;
			
			case State.COLLECT_REWARDS:
				bool allCollected = true;
				foreach (var rewardController in _rewardControllers)
				{
					if (!rewardController.Collected)
					{
						allCollected = false;
						break;
					}
				}
				
				if (allCollected)
				{
					// turn of hint text
					HintLabel.gameObject.SetActive(false);
					// The rewards are credited once, however long the dialog takes to close.
					_state = State.CLOSING;
					
					// Stops at the same cap as PopRewards, so entries beyond the eighth are
					// neither shown nor credited.
					int loopNum = 0;
					foreach (var pair in _rewards)
					{
						var itemName = pair.Key;
						var amount = pair.Value;
						SVSingletonBehaviour<SVInventoryManager>.Instance.Credit(itemName, amount, "doobers//" + itemName);
						
						if (++loopNum >= maxRewards)
						{
							break;
						}
					}
					
					if (_onComplete != null)
					{
						_onComplete();
					}
					
					SVUIManager.Instance.CloseDialog(gameObject);
				}
				
				break;
		}
	}
	#region Dialog

	/// <summary>
	/// The later assignments override the first pair, so the back button stays disabled, the dialog
	/// stays open and the player only sees a toaster.
	/// </summary>
	public void OnHardwareBackButtonPressed(ref BackButtonFlags flags)
	{
		flags.BackButtonEnabled = true;
		flags.CloseDialogInEngine = true;

		// We want to disable the back button
		flags.BackButtonEnabled = false;
		flags.CloseDialogInEngine = false;
		
		ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "Toaster_BackButtonDisabled"));
	}

	#endregion // Dialog
}
