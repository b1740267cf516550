/*
 * Runs a placed totem that, when tapped after its cooldown, adds an AOETotemBuffed component to
 * each nearby object its totem type can affect, then starts a new cooldown that is saved through
 * the user blob. Radius, cooldown, crowns rate and type come from proto data read by SetTotemData,
 * which must succeed before any of them are usable. While the totem is selected or being placed
 * from the market, a coroutine highlights affected objects in range every frame and pulses a
 * cylinder showing the radius; placement done or deselection tears both down. A tap during
 * cooldown opens a pick window with the time left and a premium-currency buyout that calls
 * MakeReady.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class AOETotem : GameTouchBehavior, IUserBlobCallbacks2
{
    /// <summary>
    /// Vertical offset passed to both the cooldown pick window and the ready pick.
    /// </summary>
    public float YOffset = 32f;
    /// <summary>
    /// Number of one-second ticks CooldownTimer runs before it dismisses the buyout prompt.
    /// </summary>
    public int ShowBuyoutPromptSeconds = 5;
    public Color HighlightColor;

    public string AboutDialogName;

    public float CylinderRotationSpeed;
    public float CylinderPulseSpeed;

    private string _itemId;
    private float _overlapRadius;
    private int _cooldownMinutes;
    private int _minutesPerCrown;
    private string _totemType;
    /// <summary>
    /// Unix seconds after which the totem is ready; it is the only persisted state, and a missing
    /// saved value of 0 makes the totem ready at Start.
    /// </summary>
    private long _nextAvailableTimeStamp;
    /// <summary>
    /// Guards OnTotemMove so a second select does not start CheckSurroundings again or bind
    /// OnPlacementDone twice.
    /// </summary>
    private bool _totemMoving = false;
    private GameObject _cylinder;
    
    private SVGuitarPick _pickReady;
    public string ReadyIconName = "HallofHeroesShard_01_icon";
    /// <summary>
    /// Value yielded by CheckReady between its readiness checks.
    /// </summary>
    private float _checkReadyInterval = 5f;
    
    private GameObject _pickWindowContent;
    private Component _pickWindow;
    private UILabel _lblCrownBuyout;
    private SVButtonCallDelegate _btnCrownBuyout;
    private SVButtonCallDelegate _btnInfo;
    private UILabel _lblTimer;

    /// <summary>
    /// Objects in range this frame, keyed by instance ID string; OnPlacementDone and OnDestroy
    /// unhighlight its values.
    /// </summary>
    private SODictionary<GameObject> _highlightedObjects = new SODictionary<GameObject>();
	/// <summary>
	/// Previous frame's highlighted set; CheckSurroundings removes entries still in range, so what
	/// is left is out of range and gets unhighlighted.
	/// </summary>
	private SODictionary<GameObject> _unHighlightObjects = new SODictionary<GameObject>();
	
	private float _timePassed;

    public bool IsReady
    {
        get
        {
            // Strictly greater, so a timestamp equal to now is not yet ready; MakeReady stores now
            // minus one to pass this test at once.
            return (SVTime.CurrentUnix() - _nextAvailableTimeStamp) > 0L;
        }
    }
    
    // MonoBehaviour Methods
    public void Awake()
    {
        // Registration makes GetBlobDataToSave and RestoreFromBlobData take part in saving and
        // loading.
        SVSingletonBehaviour<SVGameManager>.Instance.RegisterComponentForUserBlob(this);
        // Bound before Start so the event raised when this object is being placed from the market
        // can reach it; the handler also unbinds itself after its first call.
        MarketController.OnMarketItemStartPlace += OnMarketItemStartPlace;
    }
    
    public override void Start()
    {
        base.Start();
        
        // force unbind in case this item is moved
        MarketController.OnMarketItemStartPlace -= OnMarketItemStartPlace;
        
        SVEngineNotifications.EntitySelect += OnEntitySelect;
        
        // Without proto data the totem cannot work, so only this component is removed and the game
        // object stays.
        if (!SetTotemData())
        {
            Destroy(this);
            return;
        }

        // Same test as IsReady; otherwise CheckReady keeps polling until the timestamp passes.
        if (_nextAvailableTimeStamp < SVTime.CurrentUnix())
            MakeReady();
        else
            SVProcess.Execute(this, CheckReady());
    }

    private void OnDestroy()
    {
        if (null != _highlightedObjects)
		{
			foreach (GameObject go in _highlightedObjects.Values)
			{
				if (go != null)
					TextureHelper.SetUnhighlighted (go);
			}
		}

        DestroyReadyWidget();
        
        if (_cylinder != null)
            Destroy(_cylinder);

		// PlacementDone is still bound if the object is destroyed while the totem is moving.
		SVEngineNotifications.PlacementDone -= OnPlacementDone;
		MarketController.OnMarketItemStartPlace -= OnMarketItemStartPlace;
		SVEngineNotifications.EntitySelect -= OnEntitySelect;
    }
   
    // IUserBlobCallbacks2
    public Dictionary<string, object> GetBlobDataToSave()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        // Only the timestamp is saved; radius, cooldown and type are read again from proto data on
        // Start.
        dict["next_available_timestamp"] = _nextAvailableTimeStamp;
        return dict;
    }
    public void RestoreFromBlobData(Dictionary<string, object> dict)
    {
        _nextAvailableTimeStamp = dict.GetOrDefault("next_available_timestamp", (long) 0);
    }

    // Totem Methods
    Collider[] GetNearColliders()
    {
        // The sphere is centred at ground height under the totem, so the test does not depend on
        // the totem's own height.
        Vector3 worldNoHeightPos = new Vector3(transform.position.x, 0f, transform.position.z);
        Collider[] colliders = Physics.OverlapSphere(worldNoHeightPos, _overlapRadius);
        return colliders;
    }
    
    public override bool OnTouch(SVGestureEvent gesture)
    {
        if (gesture is SVTapEvent)
        {
            // During cooldown the tap is consumed by the buyout prompt and nothing is buffed.
            if (!IsReady)
            {
                ShowBypassCooldownPrompt();
                return true;
            }

            Collider[] hitColliders = GetNearColliders();
            for (int i = 0; i < hitColliders.Length; i++)
            {
                GameObject hitObj = hitColliders[i].gameObject;
                // Skips the totem's own colliders; an object with several colliders is visited
                // once per collider, which ApplyTotem tolerates.
                if (hitObj != gameObject && CanAffect(hitObj))
                {
                    ApplyTotem(hitObj);
                }
            }

            SVEngineNotifications.RaiseSound("sndClearGloom", false);
                     
            DestroyReadyWidget();
            
            // Cooldown restarts from now, e.g. 30 minutes gives now plus 1800 seconds.
            _nextAvailableTimeStamp = SVTime.CurrentUnix() + _cooldownMinutes * 60;
            SVProcess.Execute(this, CheckReady());
            // Saves at once so the new cooldown timestamp is kept.
            SVGameManager.SaveGameProgress();
            return true;
        }
        
        return false;
    }

	// Totem private methods for add and placement
	bool SetTotemData()
	{
		// get db information
		SVDataScript dataScript = gameObject.GetComponent <SVDataScript> ();
		// A false return makes Start destroy this component and makes OnMarketItemStartPlace skip
		// its setup.
		if (dataScript == null)
			return false;
		
		// get data from db
		_itemId = dataScript.ProtoInstanceName;
		ProtoAOETotem data = GetAOETotemData(_itemId);
		if (data == null)
			return false;
		
		_overlapRadius = data.totemRadius;
		_cooldownMinutes = data.totemCoolDownMinutes;
		_minutesPerCrown = data.totemMinutesPerCrown;
		_totemType = data.totemType;
		
		// Set up sellable when place totem
		HoldToEdit holdToEdit = gameObject.GetComponent <HoldToEdit> ();
		if (holdToEdit != null)
			holdToEdit.SellEnabled = data.totemIsSellable;

		return true;
	}
	
	private bool CanAffect(GameObject go)
    {
        bool ret = false; 
        SVDataScript dataScript = go.GetComponent<SVDataScript>();
        if (dataScript == null)
            return false;
        // Only the "MillQuantityEnhancer" type is handled, and it affects objects whose proto is a
        // ProtoMill; any other type affects nothing.
        switch (_totemType)
        {
            case "MillQuantityEnhancer":
                ProtoMill mill = SVProtoDatabase.GetDataByTypeAndId<ProtoMill>(dataScript.ProtoInstanceName);
                if (mill != null)
                    ret = true;
                break;
        }
        return ret;
    }

    void ApplyTotem(GameObject go)
    {
        // An object that already has the buff keeps it, including the TotemID of whichever totem
        // applied it first.
        AOETotemBuffed tb = go.GetComponent<AOETotemBuffed>();
        if (tb == null)
        {
            tb = go.AddComponent<AOETotemBuffed>();
            tb.TotemID = _itemId;
        }
    }

    private void OnMarketItemStartPlace(GameObject go, string itemId)
    {
        // Unbound on the first event even when it is for another object, so only the placement
        // right after creation is caught.
        MarketController.OnMarketItemStartPlace -= OnMarketItemStartPlace;
        if (gameObject.Equals(go))
        {
            if (!SetTotemData())
                return;

            // Asks the about dialog manager to show AboutDialogName once, when the market purchase
            // of this item completes.
            SVSingletonBehaviour<AboutDialogManager>.Instance.RegisterForMarketBuyComplete(_itemId, AboutDialogName, true);
            OnTotemMove();
        }
    }
    
    void OnEntitySelect(GameObject oldItem, GameObject newItem)
    {
        // never execute if it is the same object
        if (newItem.Equals (oldItem))
            return;

        // Selecting this totem starts move mode; switching selection away from it ends move mode
        // as a successful placement.
        if (gameObject.Equals(newItem))
        {
            OnTotemMove();
        }
        else if (gameObject.Equals(oldItem))
        {
            OnPlacementDone(gameObject, true);
        }
    }

    void OnTotemMove()
    {
        if (_totemMoving)
            return;

        _totemMoving = true;

        // Started by name so OnPlacementDone can stop it with StopCoroutine by the same name.
        StartCoroutine("CheckSurroundings");
        SVEngineNotifications.PlacementDone += OnPlacementDone;
		
        GameObject cylinderPrefab = SVAssetManager.Load<GameObject>("Prefabs/Decorations/Totem_Cylinder");
        // The cylinder needs both the prefab and the slam animation object; without them
        // highlighting still runs, just with no cylinder.
        if (cylinderPrefab != null && EntityPlacementController.Instance != null && EntityPlacementController.Instance.SlamAnimationObject != null)
        {
            _cylinder = Instantiate(cylinderPrefab) as GameObject;
            // Parented to the slam animation object so it follows the item being placed.
            _cylinder.transform.parent = EntityPlacementController.Instance.SlamAnimationObject.gameObject.transform;
            _cylinder.transform.localPosition = Vector3.zero;
            _cylinder.transform.localRotation = Quaternion.identity;
            
            // X and Z are twice the overlap radius, e.g. radius 5 gives scale 10; Y keeps the
            // prefab scale.
            Vector3 cylinderScale = new Vector3(_overlapRadius * 2, _cylinder.gameObject.transform.localScale.y, _overlapRadius * 2);
            _cylinder.gameObject.transform.localScale = cylinderScale;
            
            // Starts invisible; PlayCylinderEffect raises transparency each frame while moving.
            TextureHelper.SetTransparency(_cylinder, 0f);
        }
    }

    void OnPlacementDone(GameObject item, bool result)
    {
        if (_cylinder)
            Destroy(_cylinder);
        
        StopCoroutine("CheckSurroundings");
        
        // Clears highlights from the last frame's scan so nothing stays tinted after placement.
        foreach (GameObject go in _highlightedObjects.Values)
        {
            TextureHelper.SetUnhighlighted(go);
        }
        
        SVEngineNotifications.PlacementDone -= OnPlacementDone;
        // Clearing the flag lets the next select or placement start move mode again.
        _totemMoving = false;
    }

    IEnumerator CheckSurroundings()
    {
        // Restarts the pulse phase for each move.
        _timePassed = 0f;
        while (true)
        {
            PlayCylinderEffect();

            // A fresh set each frame; objects no longer in range fall out of it.
            _highlightedObjects = new SODictionary<GameObject>();
            Collider[] hitColliders = GetNearColliders();
            for (int i = 0; i < hitColliders.Length; i++)
            {
                GameObject hitObj = hitColliders[i].gameObject;
                if (hitObj != gameObject && CanAffect(hitObj))
                {
                    _highlightedObjects[hitObj.GetInstanceID().ToString()] = hitObj;
                    // Removing it from last frame's set keeps it from being unhighlighted below.
                    _unHighlightObjects.Remove(hitObj.GetInstanceID().ToString());
                    // Only newly entered objects get the highlight applied.
                    if (!TextureHelper.IsHighlighted(hitObj))
                    {
                        TextureHelper.SetHighlighted(hitObj, HighlightColor);
                    }
                }
            }

            foreach (GameObject go in _unHighlightObjects.Values)
            {
                TextureHelper.SetUnhighlighted(go);
            }

            // The current set becomes next frame's previous set.
            _unHighlightObjects = new SODictionary<GameObject>();
            foreach (var kvp in _highlightedObjects)
            {
                _unHighlightObjects.Add(kvp.Key, kvp.Value);
            }

            // One scan per frame until OnPlacementDone stops the coroutine.
            yield return null;
        }
    }

    void PlayCylinderEffect()
    {
        if (_cylinder != null)
        {
            // CylinderRotationSpeed is in degrees per second, scaled by frame time.
            _cylinder.transform.Rotate(Vector3.up, CylinderRotationSpeed * Time.deltaTime);
            _timePassed += Time.deltaTime;
            // Pulses between 0.25 and 1: the absolute sine in 0..1 is scaled by 0.75 and lifted by
            // 0.25, e.g. pulse speed 2 at 0.25 s gives |sin 0.5| of about 0.48, so about 0.61.
            float transparency = Mathf.Abs(Mathf.Sin(CylinderPulseSpeed * _timePassed)) * (1 - 0.25f) + 0.25f;
            TextureHelper.SetTransparency(_cylinder, transparency);
            // Resets the accumulated time so the float keeps precision; the pulse phase jumps at
            // that moment.
            if (_timePassed > 100000f)
				_timePassed = 0f;
        }
    }

    // widget methods
    private void ShowBypassCooldownPrompt()
    {
        // The window is built once and reused; later taps only rebind and restart its timer.
        if (_pickWindow == null)
        {
            _pickWindowContent = (GameObject)Instantiate(SVAssetManager.Load<GameObject>("UIPrefabFolder/PickTotemCooldown"));
            if (_pickWindowContent)
                _pickWindow = SVSingletonBehaviour<PickWindowManager>.Instance.Create(_pickWindowContent, transform, YOffset);
        }
        
        PickWindow pw = _pickWindow.GetComponent<PickWindow>();
        if (pw != null)
        {
            // Removing before adding keeps DestroyFastFinishWidget bound exactly once on reuse.
            pw.DismissAction -= DestroyFastFinishWidget;
            pw.DismissAction += DestroyFastFinishWidget;
        }
        
        // Looks up the prefab's children by name; these names must match the PickTotemCooldown
        // prefab.
        _btnCrownBuyout = _pickWindowContent.transform.Find("btn-action").gameObject.GetComponent <SVButtonCallDelegate>();
        _btnInfo = _pickWindowContent.transform.Find("btn-info").gameObject.GetComponent <SVButtonCallDelegate>();
        _lblCrownBuyout = _btnCrownBuyout.transform.Find("Label").gameObject.GetComponent <UILabel>();
        _lblTimer = _pickWindowContent.transform.Find("Timer-Red").GetComponent<UILabel>();
        // A tap while the prompt is open reuses it: its handlers are bound once and its timer
        // starts again.
        _btnCrownBuyout.Clicked -= OnCrownBuyoutClicked;
        _btnCrownBuyout.Clicked += OnCrownBuyoutClicked;
        _btnInfo.gameObject.SetActive(true);
        _btnInfo.Clicked -= OnInfoClicked;
        _btnInfo.Clicked += OnInfoClicked;

        StopCoroutine("CooldownTimer");
        StartCoroutine("CooldownTimer");
    }
    
    IEnumerator CheckReady()
    {
        while (true)
        {
            if (_nextAvailableTimeStamp < SVTime.CurrentUnix())
            {
                MakeReady();
                break;
            }
            yield return _checkReadyInterval;
        }
    }

    IEnumerator CooldownTimer()
    {
        // Ticks once a second for ShowBuyoutPromptSeconds, e.g. 5 gives about five seconds before
        // the prompt is dismissed.
        for (int i = 0; i < ShowBuyoutPromptSeconds; i++)
        {
            // The window may have been dismissed during the wait.
            if (_pickWindow == null || _pickWindowContent == null)
                yield break;
            
            long currentTime = SVTime.CurrentUnix();
            long expiresIn = _nextAvailableTimeStamp - currentTime;
            // If the cooldown ends while the prompt is open, MakeReady dismisses the window.
            if (expiresIn < 0L)
            {
                MakeReady();
                yield break;
            }
            SetCrownBuyoutLabel();
            _lblTimer.text = SVTime.SecondsAsFormattedString((int)expiresIn, int.MaxValue);
            yield return new WaitForSeconds(1f);
        }
        if (_pickWindow == null || _pickWindowContent == null)
            yield break;

        PickWindow pw = _pickWindow.GetComponent<PickWindow>();
        if (pw != null && pw.DismissAction != null)
        {
            pw.DismissAction();
        }
    }
    
    void OnCrownBuyoutClicked (SVButtonCallDelegate dispatchingComponent)
    {
        int cost = GetFastFinishCost();
        string currency = (string)SVProtoDatabase.GetSetting("HardCostCurrency");
        Dictionary<string, int> reqs = new Dictionary<string, int>();
        reqs[currency] = cost;
        // Currency is deducted only when the player has enough; otherwise the need-more-currency
        // notice is raised.
        if (GameInventoryManager.Instance.CheckItems(reqs, GameInventoryManager.Currency))
        {
            GameInventoryManager.Instance.DeductRequirements(reqs, GameInventoryManager.Currency, "speedup/totem");
            MakeReady();
        }
        else
        {
            SVEngineNotifications.RaiseNeedMorePremiumCurrency("speedup", string.Empty);
        }
    }

    void OnInfoClicked(SVButtonCallDelegate dispatchingComponent)
    {
        ShowAboutDialog();
    }

    void ShowAboutDialog()
    {
        if (!string.IsNullOrEmpty(AboutDialogName))
        {
            SVUIManager.Instance.OpenDialogByName(AboutDialogName, false);
        }
    }

    void SetCrownBuyoutLabel()
    {
        int cost = GetFastFinishCost();
        string currency = (string)SVProtoDatabase.GetSetting("HardCostCurrency");
        Dictionary<string, int> reqs = new Dictionary<string, int>();
        reqs[currency] = cost;
        // Cost is refreshed every tick; red marks a cost the player cannot afford.
        _lblCrownBuyout.text = cost.ToString();
        if (GameInventoryManager.Instance.CheckItems(reqs, GameInventoryManager.Currency))
        {
            _lblCrownBuyout.color = Color.white;
        }
        else
        {
            _lblCrownBuyout.color = Color.red;
        }
    }

    int GetFastFinishCost()
    {
        int cost = 0;
        long secondsLeft = _nextAvailableTimeStamp - SVTime.CurrentUnix();
        if (secondsLeft > 0L)
        {
            // Whole minutes left divided by minutes per crown, plus one, e.g. 605 seconds with 4
            // minutes per crown gives 10 / 4 = 2, so 3; with no time left the cost is 0.
            cost = (int)(secondsLeft / 60L) / _minutesPerCrown + 1;
        }
        return cost;
    }
    
    void MakeReady()
    {
        // One second in the past so IsReady is true at once, including after a buyout.
        _nextAvailableTimeStamp = (SVTime.CurrentUnix() - 1L);
        StopCoroutine("CooldownTimer");
        SVProcess.KillAll(this);
        if (_pickWindow != null)
        {
            PickWindow pw = _pickWindow.GetComponent<PickWindow>();
            if (pw != null && pw.DismissAction != null)
            {
                // The bound dismiss action destroys the prompt window and clears its references.
                pw.DismissAction();
            }
        }
        DestroyReadyWidget();
        // Spawns the ready icon above the totem; the earlier one was removed first so there is
        // only one.
        _pickReady = SVSingletonBehaviour<SVGuitarPickManager>.Instance.SpawnPick(0, 0L, transform, YOffset, ReadyIconName, null);

        SVGameManager.SaveGameProgress();
    }

    void DestroyReadyWidget()
    {
        // The pick manager may already be gone during teardown, in which case the pick is left
        // alone.
        if (_pickReady != null && SVSingletonBehaviour<SVGuitarPickManager>.Instance != null)
        {
            SVSingletonBehaviour<SVGuitarPickManager>.Instance.Remove(_pickReady);
            _pickReady.Remove();
            _pickReady = null;
        }
    }

    void DestroyFastFinishWidget()
    {
        if (_pickWindow != null)
        {
            // Nulling these makes CooldownTimer see a closed window and stop.
            _lblCrownBuyout = null;
            _lblTimer = null;
            _btnCrownBuyout = null;
            Destroy(_pickWindow.gameObject);
            _pickWindow = null;
            Destroy(_pickWindowContent);
            _pickWindowContent = null;
        }
    }

    public static ProtoAOETotem GetAOETotemData(string itemId)
    {
        // Totem proto IDs are the item ID with "totem_" in front, e.g. item "x" is looked up as
        // "totem_x".
        string prefix = "totem_";
        string key = prefix + itemId;
        ProtoAOETotem protoModel = SVProtoDatabase.GetDataByTypeAndId<ProtoAOETotem>(key);

        return protoModel;
    }
}
