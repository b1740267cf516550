/*
 * Runs a tap-to-hatch egg dialog: each tap cracks the egg one stage further by swapping its
 * texture, playing a crack animation and a particle burst, and the third tap hatches it. Hatch
 * asks Spring2014Manager to perform the hatch, shows the icon of the won item and records whether
 * the hatch made the hero proto become visible. Three seconds after the final crack the debug
 * dialog is shown, which leads to the progress completion dialog and, if the hero was unlocked, to
 * a second completion dialog for the hero. A stopwatch drives a repeating idle animation between
 * taps.
 */
using UnityEngine;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Wellezo.Zdk.ZLocalization;

public class Spring2014EggHatch : MonoBehaviour, IHardwareBackButtonHandler
{
	#region Constants

	private const string kLogGroup = "Spring2014EggHatch";
	private const int kTapsToOpen = 3;
	private const int kEggTimerDelaySeconds = 3;

	#endregion

	#region Inspector Variables

	public GameObject EggModel;
	public GameObject EggShadow;
	public GameObject TapToCollectBanner;
	public UISprite AnimalIcon;
	public GameObject AnimalGroup;
	public ParticleSystem[] eggParticles;
	public ParticleSystem starburstGold;
	public ParticleSystem starburstBlue;

	public Texture EggWhole;
	public Texture EggCrack1;
	public Texture EggCrack2;

	#endregion

	#region Member Variables

	private bool _heroUnlocked = false;
	/// <summary>
	/// Hero proto id whose visibility is checked before and after the hatch; it is also the only
	/// loot entry of the hero dialog.
	/// </summary>
	private string _heroName = "HouseBabyPurpleDragon_01";
	private System.Diagnostics.Stopwatch eggTimer;
	private SODictionary<int> _loot;
	/// <summary>
	/// Copied into both back-button flags; while it is false, a back press only shows a toaster and
	/// leaves the dialog open.
	/// </summary>
	private bool allowEscapeKeyPress = false;

	private int _currentTaps = 0;

	#endregion

	void Start()
	{
		// The stopwatch is created stopped, and only OnTap starts it, so the idle loop in Update
		// begins after the first tap.
		this.eggTimer = new System.Diagnostics.Stopwatch();
	}

	public void Setup()
	{
		// The animal group stays hidden until Hatch reveals it.
		this.AnimalGroup.SetActive(false);
		SVSingletonBehaviour<StatManager>.Instance.TrackCount("game_actions", "spring2014", "dialog", "slot_ui", 1);
	}

	public void OnDestroy()
	{

	}

	// Update is called once per frame
	void Update()
	{
		// Check for the timer to be 3 seconds and if the egg isn't playing then Play the Egg_Idle Animation
		// Then restart the timer
		if (this.eggTimer.Elapsed.Seconds >= kEggTimerDelaySeconds && !this.EggModel.animation.isPlaying)
		{
			this.EggModel.animation.PlayAnimation("Egg_Idle");
			this.EggShadow.animation.PlayAnimation("Spring2014_EggShadow_Idle");
			// Reset followed by Start restarts the count from zero, so the idle plays again about
			// every three seconds while no other egg animation is running.
			this.eggTimer.Reset();
			this.eggTimer.Start();
		}
	}

	public void OnTap()
	{
		_currentTaps++;

		ChangeMaterial();

		SVEngineNotifications.RaiseSound("sndPlaceBuilding", false);

		// The check uses equality, not >=, so taps after the third never hatch again;
		// ChangeMaterial also has no case for them.
		if (_currentTaps == kTapsToOpen)
		{
			Hatch();
		}

		this.eggTimer.Start();
	}

	public void Hatch()
	{
		ProtoRoyal scorch = SVProtoDatabase.GetDataByTypeAndId<ProtoRoyal>(_heroName);
		// _heroUnlocked ends up true only when the hero's visibility expression is false before
		// PerformHatch and true after it; a missing proto or an empty expression leaves it false.
		_heroUnlocked = false;
		if( scorch != null && !scorch.visibleExpression.IsNullOrEmpty() )
		{
			_heroUnlocked = !scorch.visibleExpression.EvaluateOrDefault(false);
		}

		this._loot = SVSingletonBehaviour<Spring2014Manager>.Instance.PerformHatch();


		if( scorch != null && !scorch.visibleExpression.IsNullOrEmpty() )
		{
			_heroUnlocked &= scorch.visibleExpression.EvaluateOrDefault(false);
		}

		string animalName = string.Empty;

		// Later positive entries overwrite earlier ones, so the icon shows the last positive drop
		// in enumeration order.
		foreach (KeyValuePair<string, int> drop in _loot)
		{
			if (drop.Value > 0)
			{
				animalName = drop.Key;
			}
		}

		EggModel.SetActive(false);
		EggShadow.SetActive(false);
		EggModel.animation.Stop();
		TapToCollectBanner.SetActive(false);

		IProtoItem item = SVProtoDatabase.GetDataByTypeAndId<IProtoItem>(animalName);

		if (item != null)
		{
			AnimalIcon.atlas = SVUIManager.Instance.GetAtlasForSpriteName(item.icon);
			AnimalIcon.spriteName = item.icon;
			AnimalIcon.MakePixelPerfect();
		}

		AnimalGroup.SetActive(true);

		AnimalGroup.animation.PlayAnimation("Spring2014_UnlockAnimal");

		starburstGold.gameObject.SetActive(true);
		starburstGold.Play();
	}

	public void ShowHatchDebugDialog()
	{
		SVSingletonBehaviour<Spring2014Manager>.Instance.DisplayDebugDialog(ShowProgressCompletionDialog);
	}

	public void ShowProgressCompletionDialog()
	{
		Spring2014ProgressCompletionDialog dlg = SVUIManager.Instance.OpenCustomDialog<Spring2014ProgressCompletionDialog>();
		// ShowHeroUnlockedDialog is handed over as the close action only when the hatch unlocked
		// the hero; with null, the dialog's continue path opens the market instead.
		if( _heroUnlocked == true )
		{
			dlg.Setup(_loot, ShowHeroUnlockedDialog);
		}
		else
		{
			dlg.Setup(_loot, null);
		}

		SVUIManager.Instance.CloseDialog(gameObject);
	}

	public void ShowHeroUnlockedDialog()
	{
		// This clears the same dictionary the first completion dialog received and leaves only the
		// hero with a count of 1, so the second dialog picks its hero layout.
		this._loot.Clear();
		this._loot[_heroName] = 1;

		Spring2014ProgressCompletionDialog dlg = SVUIManager.Instance.OpenCustomDialog<Spring2014ProgressCompletionDialog>();
		dlg.Setup(_loot, null);
	}

	public void ChangeMaterial()
	{
		EggModel.animation.Stop();
		EggShadow.animation.Stop();

		// Taps 1 and 2 switch to the crack textures; tap 3 only plays Crack3, switches starbursts
		// and schedules ShowHatchDebugDialog by name three seconds later.
		switch (_currentTaps)
		{
			case 1:
			{
				EggModel.renderer.material.SetTexture("_MainTex", EggCrack1);
				EggModel.animation.PlayAnimation("Crack1", PlayMode.StopAll);
				break;
			}
			case 2:
			{
				EggModel.renderer.material.SetTexture("_MainTex", EggCrack2);
				EggModel.animation.PlayAnimation("Crack2", PlayMode.StopAll);
				break;
			}
			case 3:
			{
				EggModel.animation.PlayAnimation("Crack3", PlayMode.StopAll);

				starburstBlue.gameObject.SetActive(false);
				starburstGold.gameObject.SetActive(true);
				starburstGold.Play();

				this.Invoke("ShowHatchDebugDialog", 3);

				break;
			}
		}

		// Tap n plays eggParticles[n-1], so tap 2 plays index 1; the bounds stop taps past three,
		// or a short array, from indexing out of range.
		if (_currentTaps > 0 && _currentTaps - 1 < kTapsToOpen && _currentTaps - 1 < eggParticles.Length)
		{
			ParticleSystem particle = eggParticles[_currentTaps - 1];
			particle.Play();
		}
	}

	#region IHardwareBackButtonHandler implementation

	public void OnHardwareBackButtonPressed(ref BackButtonFlags flags)
	{
		ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "Toaster_BackButtonDisabled"));

		flags.BackButtonEnabled = allowEscapeKeyPress;
		flags.CloseDialogInEngine = allowEscapeKeyPress;
	}

	#endregion
}
