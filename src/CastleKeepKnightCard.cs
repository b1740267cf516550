/*
 * Shows one knight as a card in a castle-keep list: a title, the owner's picture, and one of three
 * groups (busy, dormant, expired) with a live timer. The creator calls Setup with the hero, the
 * parent dialog and an optional scroll zone. Start then loads the owner picture. Update polls the
 * hero every frame, switches the visible group when the hero's state changes and rewrites the
 * timer text. Click handlers close the parent dialog and move the camera, remove the hero, or show
 * a tooltip.
 */
using UnityEngine;
using System.Collections;

public class CastleKeepKnightCard : MonoBehaviour
{
    /// <summary>
    /// Parent dialog, closed by OnGoToHeroClick before the camera moves.
    /// </summary>
    GameObject _dialog;
    
    public UILabel       titleLabel;
    public GameObject    friendIconContainer;
    public GameObject    defaultFriendIconContainer;
    public GameObject[]  buttons;
    public GameObject    busyGroup;
    public UILabel       busyTimerLabel;
    public GameObject    dormantGroup;
    public UILabel       dormantTimerLabel;
    public GameObject    expiredGroup;
    public GameObject    tooltipAnchor;
    public GameObject    tooltipPrefab;
    public SVLocLabel	 expiredLabel;
    
    /// <summary>
    /// Card display state. None is only the starting value: Update never maps a hero state to it,
    /// so the first Update with a hero always calls SetState.
    /// </summary>
    enum State
    {
        None,
        Dormant,
        Busy,
        Expired
    }
    
    HeroBehavior _hero;
    State _currentState;
    /// <summary>
    /// The friend picture's material, made at run time; it goes with the card.
    /// </summary>
    Material _friendIconMaterial;
    
    public void Setup(HeroBehavior heroBehavior, GameObject parentDialog, GameObject scrollHitZone)
    {
        _dialog = parentDialog;
        _hero = heroBehavior;
        
        if (_hero.IsFreeKnight)
        {
            titleLabel.text = Wellezo.Zdk.ZLocalization.ZLoc.T("Dialogs", "Knights_FreeKnightName");
        }
        else
        { 
            // A null player name falls back to the unknown-knight text, which is passed through
            // ZLoc.TN and inserted as the user parameter.
            titleLabel.text = Wellezo.Zdk.ZLocalization.ZLoc.T2("Dialogs", "Knights_UsersKnight", "user",
                Wellezo.Zdk.ZLocalization.ZLoc.TN(
				heroBehavior.PlayerName != null ? heroBehavior.PlayerName : Wellezo.Zdk.ZLocalization.ZLoc.T("Dialogs", "Knights_UnknownKnight")));
        }

        // Set up scroll forwarding.
        if (scrollHitZone != null)
        {
            // Each non-null button gets a forwarder that sends its press, drag and scroll events
            // to scrollHitZone; with no zone, no forwarders are added.
            foreach (GameObject button in buttons)
            {
                if (button != null)
                {
                    UIForwardEvents forwarder = button.AddComponent<UIForwardEvents>();
                    forwarder.onPress = true;
                    forwarder.onDrag = true;
                    forwarder.onScroll = true;
                    forwarder.target = scrollHitZone.gameObject;
                }
            }
        }
    }
    
    void Start()
    {
        // The picture loads only if Setup has already set _hero; a card started without Setup
        // shows no owner picture.
        if (_hero != null && _hero.PlayerPic != null)
        {
            StartCoroutine(setOwnerPic(_hero.PlayerPic));
        }
    }
    
    void OnDestroy()
    {
        if (_friendIconMaterial != null)
        {
            // Frees the material created in setOwnerPic; it stays null unless a picture loaded.
            Destroy(_friendIconMaterial);
        }
    }
    
    void Update()
    {
        if (_hero == null)
        {
            return;
        }
        
        State expectedState = State.None;
        // BUSY shows Busy, EXPIRED and SAD both show Expired, and any other hero state shows
        // Dormant.
        switch (_hero.CurrentState)
        {
        case HeroState.BUSY: expectedState = State.Busy; break;
        case HeroState.EXPIRED: expectedState = State.Expired; break;
        case HeroState.SAD: expectedState = State.Expired; break;
        default: expectedState = State.Dormant; break;
        }
        
        if (_currentState != expectedState)
        {
            SetState(expectedState);
        }
        
        switch (_currentState)
        {
        case State.Busy:
            // If the ruin lookup fails, the busy label keeps its last text; a ruin with no seconds
            // left shows the returned text instead of a timer.
            RuinBehavior ruin = HeroManager.Instance.GetRuin(_hero.LocationId);
            if (ruin != null)
            {
                if (ruin.SecondsRemainingForExploration > 0)
                {
                    busyTimerLabel.text = ruin.GetTimeRemainingString();
                }
                else
                {
                    busyTimerLabel.text = Wellezo.Zdk.ZLocalization.ZLoc.T("Dialogs", "CastleKeepCard_Returned");
                }
            }
            break;
        case State.Dormant:
            // Seconds until expiration are truncated to int before formatting.
            dormantTimerLabel.text = SVTime.SecondsAsFormattedString((int)SVTime.SecondsUntil(_hero.ExpirationTime));
            break;
        }
    }
    
    void SetState(State state)
    {
        _currentState = state;
        // Exactly one of the three groups is active for Busy, Dormant or Expired.
        busyGroup.SetActive(state == State.Busy);
        dormantGroup.SetActive(state == State.Dormant);
        expiredGroup.SetActive(state == State.Expired);

		// A spent hero in the Expired state gets the used text instead of the label's own key; the
		// fit component, if present, is refreshed after relocalising so it sizes to the new text.
		if (state == State.Expired && expiredLabel != null
			&& _hero.IsSpent)
			{
				expiredLabel.LocKey = "CastleKeepKnightCard_Used";
				expiredLabel.Localize();
				var fit = expiredLabel.GetComponent<SVLabelFit>();
				if (fit != null)
					fit.refresh();
			}	
    }
    
    IEnumerator setOwnerPic(string playerPicUrl)
    {
        if (string.IsNullOrEmpty(playerPicUrl))
        {
            yield break;
        }
        
        SVSocialPictureCache.Handle imageHandle = SVSocialPictureCache.Handle.GetHandle(playerPicUrl);
        
        if (imageHandle == null)
        {
            yield break;
        }
        
        // Each value yielded by LoadTexture is passed on, so this coroutine waits for the load
        // before reading Texture.
        foreach (object o in imageHandle.LoadTexture()) 
        {
            yield return o;
        }
        
        if (imageHandle.Texture == null)
        {
            yield break;
        }
        
        UITexture ut = NGUITools.AddWidget<UITexture>(friendIconContainer);
        
        // The material is kept in _friendIconMaterial so OnDestroy can free it; the widget is then
        // scaled to 75 by 75.
        ut.material = _friendIconMaterial = new Material(Shader.Find("Unlit/Transparent Colored"));
        ut.material.mainTexture = imageHandle.Texture;
        
        ut.transform.localScale = new Vector3(75,75,1);
        
        // The default icon is hidden only after a texture has loaded; on any early exit it stays
        // visible.
        if (defaultFriendIconContainer != null)
        {
            defaultFriendIconContainer.SetActive(false);
        }
    }
    
    void OnGoToHeroClick()
    {
        SVUIManager.Instance.CloseDialog(_dialog);
        
        SVRtsCameraController camera = Camera.main.GetComponent<SVRtsCameraController>();
        if (camera != null)
        {
            // The focus is the hero's position, or its ruin's position while exploring if that
            // ruin is found.
            Vector3 focusPos = _hero.transform.position;
            if (_hero.IsExploring)
            {
                RuinBehavior ruin = HeroManager.Instance.GetRuin(_hero.LocationId);
                if (ruin != null)
                {
                    focusPos = ruin.transform.position;
                }
            }
            
            camera.FocusAtLocation(focusPos);
        }
    }
    
    void OnClearExpiredClick()
    {
        // Removes the hero by id and saves progress at once.
        HeroManager.Instance.DestroyHero(_hero.UniqueId);
        SVGameManager.SaveGameProgress();
    }

    void OnClick()
    {
		// Spent takes priority over expired. Any other state, including SAD, shows no tooltip
		// here.
		if (_hero.IsSpent)
		{
			SVTooltip.AddTooltip(tooltipAnchor, tooltipPrefab, Wellezo.Zdk.ZLocalization.ZLoc.T("Dialogs", "CastleKeepKnightCard_TooltipSpent"));

		}
		else if (_hero.CurrentState == HeroState.EXPIRED) 
        {
			SVTooltip.AddTooltip(tooltipAnchor, tooltipPrefab, Wellezo.Zdk.ZLocalization.ZLoc.T("Dialogs", "CastleKeepKnightCard_TooltipExpired"));
		}
	}
}
