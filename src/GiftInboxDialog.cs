/*
 * Runs the gifting dialog, which has two modes. In Send mode the player picks friends to invite to
 * the game or to send a free item to. In Inbox mode the player accepts gifts that friends have
 * sent. Static Open and Show methods set the mode and tab in static fields, and Start reads them
 * when the dialog is built. Friend and notification events go through a throttled refresh that
 * rebuilds the lists. ShowSend and ShowInbox rebuild the one shared grid of FriendCell objects,
 * and the selector, send and accept handlers act on those cells. Inbox contents come from
 * GiftInboxManager, whose download reports back through DownloadInboxCallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook;
using UnityEngine;
using Wellezo.Zdk;
using Wellezo.Zdk.ZLocalization;

public class GiftInboxDialog : SVDialog, IAutopoppable
{
    /// <summary>
    /// Caps how many cells AddFriendCell creates. When the cap is reached, SetupSendFriendCells
    /// stops adding, and the inbox simply gets no more cells.
    /// </summary>
    private const int kMaxFriendsToDisplay = 40;

    //Widgets
    public UIDraggablePanel draggablePanel;
    public UIGrid itemGrid;
    public GameObject scrollHitZone;
    public GameObject sendCellPrefab;
    public GameObject inboxCellPrefab;
    public GameObject sendGroup;
    public GameObject inboxGroup;
    public GameObject navRoot;
    public SVButtonCallDelegate[]  navButton;
    public GameObject[] navGroup;
    public string[] navAction; 
    public UILabel lblinboxTop;
    public UILabel lblGeneral;
    public GameObject InboxIconModes;
    public UIButton selectorButton;
    public UIButton backButton;
    public UIButton sendButton;
    public UIButton acceptAllButton;
    public UILabel inboxLabel;
    public SVLocLabel sendLabel;
    public Transform spinner;

    /// <summary>
    /// Picks which of sendGroup or inboxGroup is visible. It is stored in a static field, so the
    /// value set by Open or Show is still there when the new instance runs Start.
    /// </summary>
    public enum GiftInboxMode
    {
        Inbox,
        Send
    }

    /// <summary>
    /// The integer values of these tabs are used as indexes into navButton, navGroup, navAction and
    /// _availableGiftsToSend. All four must keep this order.
    /// </summary>
    public enum GiftInboxTab
    {
        Invitation,
        QuickSpell,
        SpeedUp
    }


    //Data
    private List<FriendCell> _friendCells;
    /// <summary>
    /// Invite candidates built by UpdateGameFriends, in tier order with each tier shuffled.
    /// </summary>
    private List<Friend> _gameFriends;
    /// <summary>
    /// Alliance members other than the local player, rebuilt by UpdateAllianceFriends.
    /// </summary>
    private List<Friend> _allianceFriends;
    /// <summary>
    /// Friends whose invites are in flight, keyed by FBID. SendInvites fills it and its response
    /// handler clears it.
    /// </summary>
    private SODictionary<Friend> _pendingFbInvites;

    private GiftInboxManager _giftingManager;
    private SocialManager _socialManager;
    /// <summary>
    /// Keys are tab names that have already sent their view stat, so SelectionChanged tracks each
    /// tab at most once per dialog instance.
    /// </summary>
    private SODictionary<bool> _trackingComplete;
    /// <summary>
    /// One template gift per tab, in enum order, built by SetupAvailableGiftsToSend.
    /// </summary>
    private List<Gift> _availableGiftsToSend;

    /// <summary>
    /// Set only when the dialog was opened through Show. RegisterInvites uses it to tag invites as
    /// autopop.
    /// </summary>
    private bool _isAutopop;
    /// <summary>
    /// True while an inbox download is in flight. ShowInbox returns early while it is set, so
    /// overlapping downloads are not started.
    /// </summary>
    private bool _downloadingInboxBlob;
    /// <summary>
    /// Becomes true after the first successful inbox callback. From then on Refresh reuses the
    /// downloaded data instead of downloading again.
    /// </summary>
    private bool _inboxDownloaded;
    /// <summary>
    /// Unix time of the last Refresh. RequestRefresh compares against it to space refreshes at
    /// least 2 seconds apart.
    /// </summary>
    private long _lastRefresh;
    /// <summary>
    /// True while a delayed refresh is waiting. Any RequestRefresh that arrives in that time is
    /// dropped.
    /// </summary>
    private bool _isRefreshing;

    private static GiftInboxMode _currentGiftInboxMode = GiftInboxMode.Inbox;
    private static GiftInboxTab _currentGiftInboxTab;

    /// <summary>
    /// Apps checked first, both when ranking invite candidates and when choosing which game to
    /// mention on an invite cell.
    /// </summary>
    SocialManager.AppCode[] tier1Apps = new SocialManager.AppCode[] {
        SocialManager.AppCode.Farmville,
        SocialManager.AppCode.FrontierVille,
        SocialManager.AppCode.CityVille,
        SocialManager.AppCode.FarmVille_2,
        SocialManager.AppCode.farmville_two,
        SocialManager.AppCode.Castleville,
        SocialManager.AppCode.ChefVille,
        SocialManager.AppCode.CoasterVille
    };

    /// <summary>
    /// Second-priority apps, used after tier1Apps in UpdateGameFriends and ChooseAppToHighlight.
    /// </summary>
    SocialManager.AppCode[] tier2Apps = new SocialManager.AppCode[] {
        SocialManager.AppCode.Poker,
        SocialManager.AppCode.Scramble,
        SocialManager.AppCode.Mafia_Wars,
        SocialManager.AppCode.Coaster,
        SocialManager.AppCode.Words_with_Friends,
        SocialManager.AppCode.Chess_with_Friends,
        SocialManager.AppCode.Hanging_with_Friends,
        SocialManager.AppCode.Words_with_Friends_Paid,
        SocialManager.AppCode.Chess_with_Friends_Paid,
        SocialManager.AppCode.Hanging_with_Friends_Paid,
        SocialManager.AppCode.Words_With_Friends_HD,
        SocialManager.AppCode.Words_With_Friends_HD_Paid,
        SocialManager.AppCode.Scramble_With_Friends,
        SocialManager.AppCode.Scramble_With_Friends_Paid,
        SocialManager.AppCode.Hidden_Chronicles,
        SocialManager.AppCode.Bubble_Safari,
        SocialManager.AppCode.Hanging_with_Friends_HD_Free,
        SocialManager.AppCode.Hanging_with_Friends_HD_Paid,
        SocialManager.AppCode.Ruby_Blast,
        SocialManager.AppCode.Draw_Something_Paid,
        SocialManager.AppCode.Draw_Something,
        SocialManager.AppCode.Matching_With_Friends,
        SocialManager.AppCode.Matching_With_Friends_Paid,
        SocialManager.AppCode.Gems_with_Friends,
        SocialManager.AppCode.Gems_with_Friends_Paid,
        SocialManager.AppCode.Running_With_Friends,
        SocialManager.AppCode.Running_With_Friends_Paid,
        SocialManager.AppCode.Hidden_Shadows,
        SocialManager.AppCode.Ninja_Kingdom,
        SocialManager.AppCode.Whats_the_Phrase,
        SocialManager.AppCode.Whats_the_Phrase_Paid,
        SocialManager.AppCode.drawsomethingtwo,
        SocialManager.AppCode.New_Scramble_With_Friends_Free,
        SocialManager.AppCode.New_Scramble_With_Friends_Paid,
        SocialManager.AppCode.The_New_Scramble_HD,
        SocialManager.AppCode.draw_something_two,
        SocialManager.AppCode.Puzzle_Charms,
        SocialManager.AppCode.Words_with_Friends_Localized_Free,
        SocialManager.AppCode.Words_with_Friends_Localized_Paid,
        SocialManager.AppCode.Words_with_Friends_Localized_HD_Free,
        SocialManager.AppCode.Words_with_Friends_Localized_HD_Paid,
        SocialManager.AppCode.Words_with_Friends_Localized_Android,
        SocialManager.AppCode.slots,
        SocialManager.AppCode.Hit_It_Rich
    };

    #region IAutopoppable
    public ProtoAutopop AutopopData { get; set;}

    /// <summary>
    /// Maps the first autopop parameter to a mode and tab, tracks a view stat and marks the dialog
    /// as autopopped. With no parameters the QuickSpell tab is used. If Facebook is not
    /// authenticated, or the parameter is not "Inbox", "Invitation" or "QuickSpell" (for example
    /// "SpeedUp"), the dialog closes itself and the method returns false.
    /// </summary>
    public bool Show(string[] showParams)
    {
        var socialManager = SVSingletonBehaviour<SocialManager>.Instance;
        if (socialManager != null && SocialManager.IsFacebookAuthenticated)
        {
            // Starts a fetch of Facebook friends so the lists can fill in once
            // OnFacebookFriendsReady fires.
            socialManager.GetFBFriends();

            var currentTabOrMode = (showParams != null && showParams.Length > 0) ?
                                   showParams[0] : GiftInboxTab.QuickSpell.ToString();

            if (currentTabOrMode == GiftInboxMode.Inbox.ToString())
            {
                _currentGiftInboxMode = GiftInboxMode.Inbox;
                StatManager.Instance.TrackCount("autopop", "inbox", "", "view", 1);
                _isAutopop = true;
                return true;
            }

            if (currentTabOrMode == GiftInboxTab.Invitation.ToString())
            {
                _currentGiftInboxMode = GiftInboxMode.Send;
                _currentGiftInboxTab = GiftInboxTab.Invitation;
                StatManager.Instance.TrackCount("autopop", "game_invite", "", "view", 1);
                _isAutopop = true;
                return true;
            }

            if (currentTabOrMode == GiftInboxTab.QuickSpell.ToString())
            {
                _currentGiftInboxMode = GiftInboxMode.Send;
                _currentGiftInboxTab = GiftInboxTab.QuickSpell;
                StatManager.Instance.TrackCount("autopop", "gifting", "", "view", 1);
                _isAutopop = true;
                return true;
            }
        }

        //do not open gift box, just close
        SVUIManager.Instance.CloseDialog(gameObject, false);
        return false;
    }
    #endregion

    /// <summary>
    /// Maps an item id to the matching tab, so "SpeedSpell_01" opens QuickSpell and
    /// "Boost_POI_Speedup" opens SpeedUp. An empty or unknown id opens nothing and returns null.
    /// </summary>
    public static GiftInboxDialog Open(string id)
    {
        if (!string.IsNullOrEmpty(id))
        {
            switch (id)
            {
                case "SpeedSpell_01":
                    return Open(GiftInboxTab.QuickSpell);
                case "Boost_POI_Speedup":
                    return Open(GiftInboxTab.SpeedUp);
                case "Invitation":
                    return Open(GiftInboxTab.Invitation);
                case "Inbox":
                    return Open(GiftInboxMode.Inbox);
            }
        }
        return null;
    }

    /// <summary>
    /// Returns null and shows the connect dialog instead when Facebook is not authenticated. The
    /// static mode and tab must be written before OpenCustomDialog, because the new instance's
    /// Start reads them. The tab is reset to Invitation.
    /// </summary>
    public static GiftInboxDialog Open(GiftInboxMode mode)
    {
        if (!CheckFacebookConnectionBeforeConnect())
        {
            return null;
        }

        _currentGiftInboxMode = mode;
        _currentGiftInboxTab = GiftInboxTab.Invitation;

        var dialog = SVUIManager.Instance.OpenCustomDialog<GiftInboxDialog>();
        return dialog;
    }

    /// <summary>
    /// Always opens in Send mode. A QuickSpell or SpeedUp request falls back to Invitation while
    /// that feature is locked, because Start hides the tab buttons of locked features.
    /// </summary>
    public static GiftInboxDialog Open(GiftInboxTab tab)
    {
        if (!CheckFacebookConnectionBeforeConnect())
        {
            return null;
        }

        _currentGiftInboxMode = GiftInboxMode.Send;
        _currentGiftInboxTab = tab;
        if ((_currentGiftInboxTab == GiftInboxTab.QuickSpell && !SpeedSpellManager.IsUnlocked) || (_currentGiftInboxTab == GiftInboxTab.SpeedUp && !BoostManager.IsUnlocked))
        {
            _currentGiftInboxTab = GiftInboxTab.Invitation;
        }

        var dialog = SVUIManager.Instance.OpenCustomDialog<GiftInboxDialog>();
        return dialog;
    }

    /// <summary>
    /// Opens the inbox when GiftInboxManager reports unread gifts, and the send view otherwise,
    /// including when the manager is missing.
    /// </summary>
    public static GiftInboxDialog Open(){
        if(SVSingletonBehaviour<GiftInboxManager>.Instance != null &&
            SVSingletonBehaviour<GiftInboxManager>.Instance.NewGiftsCount > 0){
            return Open(GiftInboxMode.Inbox);
        }else{
            return Open(GiftInboxMode.Send);
        }
    }

    private static bool CheckFacebookConnectionBeforeConnect()
    {
        if (!SocialManager.IsFacebookAuthenticated)
        {
            SVUIManager.Instance.OpenCustomDialog<FriendsConnectDialog>();
            return false;
        }

        return true;
    }

    /// <summary>
    /// The order of these steps matters. The managers must be fetched before
    /// SetupAvailableGiftsToSend reads PlayerID, and the friend lists must exist before ShowSend or
    /// ShowInbox builds cells from them.
    /// </summary>
    void Start()
    {
        _giftingManager = SVSingletonBehaviour<GiftInboxManager>.Instance;
        _socialManager = SVSingletonBehaviour<SocialManager>.Instance;
        _trackingComplete = new SODictionary<bool>();

        _downloadingInboxBlob = false;
        _lastRefresh = 0;
        _isRefreshing = false;
        
        SetupAvailableGiftsToSend();

        //Init and connect nav
        foreach(var button in navButton)
        {
            // Every nav button goes to the same handler, which works out the tab from the button's
            // index in navButton.
            button.GetComponent<SVButtonCallDelegate>().Clicked += NavButton_Clicked;
        }

        //Init General Label
        ShowGeneralLabel(false, "");

        //Init data
        _pendingFbInvites = new SODictionary<Friend>();
        _gameFriends = new List<Friend>(0);
        _allianceFriends = new List<Friend>(0);

        //Show New Dialog
        foreach(var group in navGroup)
        {
            group.SetActive(false);
        }

        HUDTween.RaiseTween(HUDTweenType.disperse);
        ShowSpinner(false);

        //Register for updates
        SVGameNotifications.GiftReceived += OnGiftReceived;
        SVEngineNotifications.FriendsDataUpdated += OnFriendsDataUpdated;
        SocialManager.OnFacebookFriendsReady += OnFacebookFriendsReady;

        navRoot.SetActive(true);
        //The QuickSpell and SpeedUp tabs are shown only if the feature is unlocked.
        navButton[(int)GiftInboxTab.QuickSpell].gameObject.SetActive(GiftInboxManager.IsUnlocked && SpeedSpellManager.IsUnlocked);
        navButton[(int)GiftInboxTab.SpeedUp].gameObject.SetActive(GiftInboxManager.IsUnlocked && BoostManager.IsUnlocked);

        UpdateGameFriends();
        UpdateAllianceFriends();

        //show the first tab
        if (_currentGiftInboxMode == GiftInboxMode.Send)
        {
            ShowSend();
        }
        else
        {
            ShowInbox();
        }
    }

    /// <summary>
    /// Turns the spinner clockwise at 360/1.5 = 240 degrees per second, one full turn every 1.5
    /// seconds. For example, a 0.016 s frame turns it by 3.84 degrees.
    /// </summary>
    private void Update()
    {
        if(spinner != null && spinner.gameObject.activeSelf)
        {
            var angles = spinner.localEulerAngles;
            angles.z -= Time.deltaTime * 360f / 1.5f;
            spinner.localEulerAngles = angles;
        }
    }

    /// <summary>
    /// Undoes the HUD disperse tween raised in Start and removes the three event handlers added
    /// there.
    /// </summary>
    void OnDestroy()
    {
        HUDTween.RaiseReset(HUDTweenType.disperse);

        SVGameNotifications.GiftReceived -= OnGiftReceived;
        SVEngineNotifications.FriendsDataUpdated -= OnFriendsDataUpdated;
        SocialManager.OnFacebookFriendsReady -= OnFacebookFriendsReady;
    }

    /// <summary>
    /// Updates the unread badge. If the inbox is open, it also rebuilds the inbox, which by default
    /// downloads again.
    /// </summary>
    private void OnGiftReceived(string itemId){
        UpdateInboxLabel();

        if(_currentGiftInboxMode == GiftInboxMode.Inbox){
            ShowInbox();
        }
    }

    /// <summary>
    /// Shows or hides the badge through the label's parent object, so the badge background is
    /// hidden together with the number.
    /// </summary>
    private void UpdateInboxLabel()
    {
        if (_giftingManager.NewGiftsCount > 0)
        {
            inboxLabel.gameObject.transform.parent.gameObject.SetActive(true);
            inboxLabel.text = _giftingManager.NewGiftsCount.ToString();
        }
        else
        {
            inboxLabel.gameObject.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// While the spinner is showing, the inbox icons and top label are hidden, and the send and
    /// accept-all buttons are disabled. Hiding the spinner does not re-enable those buttons.
    /// RefreshSelector and DownloadInboxCallback do that later.
    /// </summary>
    private void ShowSpinner(bool show = true)
    {
        if(spinner != null)
        {
            spinner.gameObject.SetActive(show);
            // The FadeGroup alpha is set together with the active flag, so the spinner is fully
            // opaque whenever it is shown.
            spinner.GetComponent<FadeGroup>().Alpha = show ? 1f : 0f;

            if (show)
            {
                ShowGeneralLabel(false);

                sendButton.isEnabled = false;
                acceptAllButton.isEnabled = false;
            }

            InboxIconModes.transform.parent.gameObject.SetActive(!show);
            lblinboxTop.gameObject.SetActive(!show);
        }
    }

    /// <summary>
    /// Builds one Gift per GiftInboxTab entry, in enum order, so that
    /// _availableGiftsToSend[(int)tab] is the gift for that tab. The Invitation gift carries no
    /// item. The item gifts have a count of 1 and are sent from the local player.
    /// </summary>
    private void SetupAvailableGiftsToSend()
    {
        var giftInboxTabs = Enum.GetNames(typeof(GiftInboxTab));
        _availableGiftsToSend = new List<Gift>(giftInboxTabs.Length);

        for (var i = 0; i < giftInboxTabs.Length; i++)
        {
            var gift = new Gift();
            gift.fromId = _giftingManager.PlayerID;
            switch (i)
            {
                case (int)GiftInboxTab.Invitation:
                    _availableGiftsToSend.Add(gift);
                    break;

                case (int)GiftInboxTab.QuickSpell:
                    gift.item = "SpeedSpell_01";
                    gift.count = 1;
                    _availableGiftsToSend.Add(gift);
                    break;

                case (int)GiftInboxTab.SpeedUp:
                    gift.item = "Boost_POI_Speedup";
                    gift.count = 1;
                    _availableGiftsToSend.Add(gift);
                    break;
            }
        }
    }

    /// <summary>
    /// Ranks friends who don't use the app into four tiers. The tiers are friends playing a tier1
    /// app, a tier2 app, anything found by the GetFriendsThatPlay overload without an app list, and
    /// friends with no apps played. Each tier is shuffled and the tiers are joined in that order. A
    /// friend already taken from an earlier tier is skipped, as is any friend for whom
    /// IsFriendOutdated with 64800 returns false.
    /// </summary>
    private void UpdateGameFriends()
    {
        System.Random rng = new System.Random();

        var tiers = new List<Friend>[4];
        tiers[0] = _socialManager.GetFriendsThatPlay(tier1Apps, _socialManager.NonAppUserFriends.Values);
        // Ordering by a fresh random key for each element shuffles the tier, so the invite list
        // differs from one build to the next.
        tiers[0] = tiers[0].OrderBy(item => rng.Next()).ToList();
        tiers[1] = _socialManager.GetFriendsThatPlay(tier2Apps, _socialManager.NonAppUserFriends.Values);
        tiers[1] = tiers[1].OrderBy(item => rng.Next()).ToList();
        tiers[2] = _socialManager.GetFriendsThatPlay(_socialManager.NonAppUserFriends.Values);
        tiers[2] = tiers[2].OrderBy(item => rng.Next()).ToList();
        tiers[3] = new List<Friend>(0);
        foreach(var friend in _socialManager.NonAppUserFriends.Values) {
            if(friend.AppsPlayed() <= 0) {
                tiers[3].Add(friend);
            }
        }
        tiers[3] = tiers[3].OrderBy(item => rng.Next()).ToList();

        _gameFriends = new List<Friend>(0);
        foreach(var tier in tiers) {
            foreach(var friend in tier) {
                if(_gameFriends.Contains(friend)) {
                    continue;
                }

                //enough time has passed since last request
                if(!_socialManager.IsFriendOutdated(friend.ZID, 64800))
                    continue;

                _gameFriends.Add(friend);
            }
        }
    }

    /// <summary>
    /// Collects the FriendInfo of every current alliance member, skipping null entries and the
    /// local player, whose id is compared as a string. With no alliance or no member list, the
    /// result is empty.
    /// </summary>
    private void UpdateAllianceFriends()
    {
        _allianceFriends = new List<Friend>(0);

        var currentAlliance = AllianceManager.CurrentAlliance;
        if(currentAlliance != null && currentAlliance.Members != null)
        {
            string playerId = SVGameManager.PlayerID.ToString();

            foreach(var item in currentAlliance.Members)
            {
                Friend f = item.FriendInfo;

                if (f != null && f.PlayerID != playerId)
                {
                    _allianceFriends.Add(item.FriendInfo);
                }
            }
        }
    }

    /// <summary>
    /// Shows the nav group for the tab, selects its button and relabels the send button from
    /// navAction. When the nav bar is hidden, the index is forced to 0. If the group is already
    /// active, it returns without doing anything, so repeated ShowSend calls don't localise or
    /// track again. The loop runs over navButton but indexes navGroup, so navGroup needs at least
    /// as many entries.
    /// </summary>
    private void SetSelection(int index)
    {
        if(!navRoot.activeSelf){
            index = 0;
        }
        if (index >= 0 && index < navGroup.Length)
        {
            if (navGroup[index].activeSelf) {
                return;
            }

            for(var i = 0;i < navButton.Length; i++)
            {
                navGroup[i].SetActive(i == index);
                if (i == index)
                {
                    navButton[i].GetComponent<GameSettingsTab>().Select();
                }
            }

            // Tabs with no navAction entry get an empty localisation key.
            string sendAction = index < navAction.Length ? navAction[index] : "";
            if (sendLabel != null)
            {
                sendLabel.LocKey = sendAction;
                sendLabel.Localize();

                var fit = sendLabel.GetComponent<SVLabelFit>();
                if(fit != null)
                {
                    fit.refresh();
                }
            }

            SelectionChanged((GiftInboxTab)index);
        }
    }

    /// <summary>
    /// Sends one view stat per tab per dialog instance, including how many cells were shown. It
    /// waits until _friendCells exists, so the count is real.
    /// </summary>
    private void SelectionChanged(GiftInboxTab selection)
    {
        if (!_trackingComplete.ContainsKey(selection.ToString()) && _friendCells != null)
        {
            StatManager.Instance.TrackCount("hud_clicks", "speed_spell", "view", selection.ToString(), _friendCells.Count.ToString(), 1);
            _trackingComplete[selection.ToString()] = true;
        }
    }

    /// <summary>
    /// The clicked button's position in navButton becomes the tab, so the buttons must be ordered
    /// like GiftInboxTab.
    /// </summary>
    private void NavButton_Clicked(SVButtonCallDelegate dispatchingComponent)
    {
        for (int i = 0; i < navButton.Length; i++)
        {
            if (navButton[i].gameObject == dispatchingComponent.gameObject)
            {
                _currentGiftInboxTab = (GiftInboxTab)i;
                ShowSend();
                break;
            }
        }
    }

    /// <summary>
    /// A friends-query error closes this dialog and shows a generic error dialog with the error
    /// code. A success goes through the throttled refresh.
    /// </summary>
    private void OnFriendsDataUpdated(bool error, int errorCode, string errorMessage) {
        if(error) {
            SVUIManager.Instance.CloseDialog(gameObject);
            SVGenericDialog.Open(ZLoc.T("Dialogs", "Error"),
                                 ZLoc.T2("App", "fb_friends_query_error", "errorCode", errorCode),
                                 ZLoc.T("Dialogs", "OK"),
                                 null,
                                 null);
        }
        else {
            StartCoroutine(RequestRefresh());
        }
    }

    private void OnFacebookFriendsReady() {
        StartCoroutine(RequestRefresh());
    }

    /// <summary>
    /// Spaces refreshes at least 2 seconds apart. For example, with the last refresh at t=100, a
    /// request at t=103 refreshes at once because 3 &gt; 2. A request at t=101 waits 2 seconds,
    /// refreshes at about t=103, and drops any request that arrives during the wait. _lastRefresh
    /// starts at 0, so the first request always runs at once.
    /// </summary>
    private IEnumerator RequestRefresh() {
        if (_isRefreshing) {
            yield break;
        }

        var curTime = SVTime.CurrentUnix();
        if (curTime - _lastRefresh > 2)
        {
            _lastRefresh = SVTime.CurrentUnix();
            Refresh();
            yield break;
        }

        _isRefreshing = true;

        yield return new WaitForSeconds(2);
        _lastRefresh = SVTime.CurrentUnix();
        _isRefreshing = false;

        Refresh();
    }

    /// <summary>
    /// Rebuilds both friend lists and then redraws whichever mode is showing.
    /// </summary>
    private void Refresh() {
        UpdateGameFriends();
        UpdateAllianceFriends();
        if (_currentGiftInboxMode == GiftInboxMode.Send)
        {
            ShowSend();
        }
        else
        {
            // A refresh in Inbox mode reuses the downloaded blob instead of downloading again,
            // once this dialog has downloaded it.
            ShowInbox(!_inboxDownloaded);
        }
    }

    /// <summary>
    /// Finds a cell by a linear scan for a matching FBID, and returns null when none matches.
    /// </summary>
    private FriendCell FindFriendCell(string fbid)
    {
        foreach (var cell in _friendCells)
        {
            if (cell.Friend.FBID == fbid)
            {
                return cell;
            }
        }
        return null;
    }

    /// <summary>
    /// Each child is unparented before it is destroyed. Unity destroys objects at the end of the
    /// frame, so a child left attached would keep childCount above zero and this loop would never
    /// end.
    /// </summary>
    private void ClearGrid(UIGrid grid){
        while(grid.transform.childCount > 0){
            Transform t = grid.transform.GetChild(0);
            t.parent = null;
            NGUITools.Destroy(t.gameObject);
        }
    }

    /// <summary>
    /// The text is a localisation key in the Dialogs table. An empty key leaves the previous text
    /// in place and only changes visibility.
    /// </summary>
    private void ShowGeneralLabel(bool show, string text = "")
    {
        lblGeneral.gameObject.SetActive(show);
        if (!string.IsNullOrEmpty(text)) {
            lblGeneral.text = ZLoc.T2("Dialogs", text);
        }
    }

    /// <summary>
    /// Builds the send list for the QuickSpell and SpeedUp tabs from app friends and alliance
    /// members. It skips anyone with a blank name, no FBID or a level below LevelGate. Everyone who
    /// passes counts toward friendsWithAppCount, but only those CanSendGift allows are listed. The
    /// list is sorted by name and then regrouped as recent gifters, friends, then alliance members.
    /// Each group keeps its name order because the split walks the sorted list.
    /// </summary>
    private void SetupCastleFriends()
    {
        string giftId = _availableGiftsToSend[(int)_currentGiftInboxTab].item;
        int friendsWithAppCount = 0;
        int levelGate = GiftInboxManager.LevelGate;

        // Collect app friends and alliance members that can receive the gift
        List<Friend> enabledFriends = new List<Friend>(0);
        // A person who is both an app friend and an alliance member can be collected twice.
        // AddFriendCell skips the second copy in Send mode.
        foreach(IEnumerable<Friend> friendList in new[]{_socialManager.AppUserFriends.Values, _allianceFriends})
        {
            foreach (Friend friend in friendList)
            {
                if (friend.Name == null || friend.Name.Trim() == string.Empty || string.IsNullOrEmpty(friend.FBID))
                {
                    continue;
                }

                if (friend.Level < levelGate)
                {
                    continue;
                }

                friendsWithAppCount++;
                if (_giftingManager.CanSendGift(giftId, friend.PlayerID))
                {
                    enabledFriends.Add(friend);
                }
            }
        }

        // Sort by name
        enabledFriends.Sort((x, y) => { return x.Name.CompareTo(y.Name); });

        // Any friends?
        if (enabledFriends.Count <= 0)
        {
            // When no one is listed, the message explains why. NoFriends means there are no
            // friends at all. The cooldown text means some eligible friends exist but none can
            // receive the gift right now. NoAppFriends covers everything else.
            if (!_socialManager.HasAnyFriends())
            {
                ShowGeneralLabel(true, "GiftInbox_NoFriends");
            }
            else if (friendsWithAppCount > 0)
            {
                ShowGeneralLabel(true, "GiftInbox_CastleFriendscooldown");
            }
            else
            {
                ShowGeneralLabel(true, "GiftInbox_NoAppFriends");
            }
        }
        else
        {
            List<Friend> recentGiftersList = new List<Friend>(0);
            List<Friend> friendsList = new List<Friend>(0);
            List<Friend> allianceMemberList = new List<Friend>(0);
            foreach (Friend friend in enabledFriends)
            {
                // A friend without a PlayerID cannot be matched as a recent gifter, so they go to
                // the friends or alliance group.
                if (friend.PlayerID != null && _giftingManager.IsRecentGifter(friend.PlayerID))
                {
                    recentGiftersList.Add(friend);
                }
                else if (friend.isFriend)
                {
                    friendsList.Add(friend);
                }
                else
                {
                    allianceMemberList.Add(friend);
                }
            }

            enabledFriends = recentGiftersList;
            enabledFriends.AddRange(friendsList);
            enabledFriends.AddRange(allianceMemberList);
        }

        // Refresh the grid
        SetupSendFriendCells(enabledFriends, FriendCell.State.SEND_GIFT);
    }

    /// <summary>
    /// Builds the Invitation tab. Once the "crown" lifetime limit is reached, or there are no
    /// candidates, the grid is left empty and a message explains why. NeedFriends means every
    /// friend already uses the app. GameFriendsCooldown means the candidates were filtered out.
    /// </summary>
    private void SetupGameFriends()
    {
        if (_giftingManager.ReachedLifetimeLimit("crown"))
        {
            // Grid up blank
            SetupSendFriendCells(null, FriendCell.State.INVITE);

            ShowGeneralLabel(true, "GiftInbox_CrownLimit");
        }
        else if (_gameFriends.Count <= 0)
        {
            // Grid up blank
            SetupSendFriendCells(null, FriendCell.State.INVITE);

            if (!_socialManager.HasAnyFriends())
            {
                ShowGeneralLabel(true, "GiftInbox_NoFriends");
            }
            else if (_socialManager.NonAppUserFriends.Count <= 0)
            {
                ShowGeneralLabel(true, "GiftInbox_NeedFriends");
            }
            else
            {
                ShowGeneralLabel(true, "GiftInbox_GameFriendsCooldown");
            }
        }
        else
        {
            SetupSendFriendCells(_gameFriends, FriendCell.State.INVITE);
        }
    }

    /// <summary>
    /// Rebuilds the inbox grid with one ACCEPT_GIFT cell per non-null gift, so a sender with three
    /// gifts gets three cells. Senders without a Friend record get a placeholder. A "CS_Agent"
    /// sender gets a localised agent name. Anyone else is looked up through GetFriend, which is
    /// cached on the sender, and falls back to "UnknownPlayer". Gifts are also added up per item
    /// type to pick the top label text and the icons.
    /// </summary>
    private void SetupInboxFriendCells()
    {
        // Refresh the grid
        ClearGrid(itemGrid);

        // Any friends?
        _friendCells = new List<FriendCell>(0);
        var giftsMap = new SODictionary<Gift>();
        if(_giftingManager.GiftSenders != null) {
            foreach(var sender in _giftingManager.GiftSenders.Values) {
                Friend friend = sender.friend;
                if(sender.friend == null) {
                    if(sender.playerID == "CS_Agent") {
                        friend = new Friend(sender.playerID, null);
                        friend.PlayerID = sender.playerID;
                        friend.Name = ZLoc.T2("Dialogs", "CS_Agent");
                    } else {
                        sender.friend = _giftingManager.GetFriend(sender);
                        friend = sender.friend;
                        if(friend == null) {
                            friend = new Friend(sender.playerID, null);
                            friend.PlayerID = sender.playerID;
                            friend.Name = ZLoc.T2("Dialogs", "UnknownPlayer");
                        }
                    }
                }
                foreach(var gift in sender.gifts) {
                    if(gift == null) {
                        continue;
                    }
                    AddFriendCell(friend, FriendCell.State.ACCEPT_GIFT, inboxCellPrefab, gift);

                    // Adds up counts per item type. For example, two gifts of one item with counts
                    // 2 and 3 give a single entry with count 5 and the first gift's icon. The
                    // entry is a new Gift, so the senders' gifts are never changed.
                    var giftTypeEntry = giftsMap.GetOrDefault(gift.item);
                    if(giftTypeEntry == null) {
                        giftTypeEntry = new Gift();
                        giftTypeEntry.item = gift.item;
                        giftTypeEntry.count = gift.count;
                        giftTypeEntry.iconName = gift.iconName;
                    } else {
                        giftTypeEntry.count += gift.count;
                    }
                    giftsMap[gift.item] = giftTypeEntry;
                }
            }
        }

        // Keeps the first type with the highest total in the dictionary's enumeration order. A
        // later type with an equal count does not replace it.
        var mostAbundantGift = new KeyValuePair<string, Gift>("Default", null);
        foreach(var gift in giftsMap) {
            if(mostAbundantGift.Value == null || gift.Value.count > mostAbundantGift.Value.count) {
                mostAbundantGift = gift;
            }
        }
        var giftData = SVSingletonBehaviour<GiftInboxManager>.Instance.GetGiftData(mostAbundantGift.Key);
        var inventoryItemsDict = SVProtoDatabase.GetSODictionaryByType<ProtoInventoryItem>();
        ProtoInventoryItem item;
        // The item-specific description is used only if there is at least one gift, the gift data
        // has an inbox description and the item is an inventory item. Otherwise the default text
        // is shown.
        if (mostAbundantGift.Value != null && giftData != null &&
            !string.IsNullOrEmpty(giftData.giftInboxDesc) &&
            inventoryItemsDict.TryGetValue(mostAbundantGift.Key, out item)) {
            lblinboxTop.text = ZLoc.T2("Dialogs", giftData.giftInboxDesc,
                "amount", mostAbundantGift.Value.count,
                "itemName", item.GetItemNameToken(mostAbundantGift.Value.count),
                "pluralItemName", item.GetItemNameToken(2));
        } else {
            lblinboxTop.text = ZLoc.T2("Dialogs", "GiftInbox_Inbox_Desc_Default");
        }

        // Exactly one of the objects Mode-1, Mode-2 and Mode-3 is left active. For n=2, Mode-2 is
        // shown, 2%3+1=3 hides Mode-3 and (3%3)+1=1 hides Mode-1. For n=3, the two formulas give 1
        // and 2. An empty inbox is clamped to 1 and shows Mode-1.
        var numGiftTypes = Mathf.Clamp(giftsMap.Count, 1, 3);
        var iconsObject = InboxIconModes.transform.FindChild(string.Format("Mode-{0}", numGiftTypes)).gameObject;
        iconsObject.SetActive(true);
        InboxIconModes.transform.FindChild(string.Format("Mode-{0}", numGiftTypes % (3)+1)).gameObject.SetActive(false);
        InboxIconModes.transform.FindChild(string.Format("Mode-{0}", ((numGiftTypes+1) % (3))+1)).gameObject.SetActive(false);

        var giftTypeIcons = iconsObject.GetComponentsInChildren<UISprite>();
        var j = 0;
        // The top gift's icon goes in the first slot. It is then removed from giftsMap so the loop
        // below fills the remaining slots with other types, up to numGiftTypes.
        if(mostAbundantGift.Value != null) { // means there's at least one gift
            giftTypeIcons[j].SetSpriteWithoutResizing(mostAbundantGift.Value.iconName);
            giftsMap.Remove(mostAbundantGift.Key);
            ++j;
        }
        foreach(var giftType in giftsMap) {
            if(j >= numGiftTypes) {
                break;
            }
            giftTypeIcons[j].SetSpriteWithoutResizing(giftType.Value.iconName);
            ++j;
        }

        itemGrid.Reposition();
        draggablePanel.ResetPosition();
    }

    /// <summary>
    /// Rebuilds the grid from the given list, which may be null. It stops at the first refused
    /// cell, which happens only at the 40-cell cap. Afterwards the selector is brought up to date,
    /// and if no cell is checked, OnSelectClick checks them all. RefreshSelector has just made
    /// "All" visible in that case.
    /// </summary>
    private void SetupSendFriendCells(List<Friend> friends, FriendCell.State state)
    {
        // Refresh the grid
        ClearGrid(itemGrid);

        // Any friends?
        _friendCells = new List<FriendCell>(0);
        if (friends != null)
        {
            foreach (Friend friend in friends)
            {
                if (!AddFriendCell(friend, state, sendCellPrefab.gameObject))
                {
                    break;
                }
            }
        }

        itemGrid.Reposition();
        draggablePanel.ResetPosition();
        
        // Enforce selection rules    
        RefreshSelector();
        if (!IsAnySelected())
        {
            OnSelectClick(selectorButton.gameObject);
        }
    }

    /// <summary>
    /// Creates one cell from the prefab under itemGrid and returns false only when the 40-cell cap
    /// is reached. In Send mode a friend already shown is skipped but still counts as a success, so
    /// the caller keeps going. The inbox allows several cells for one friend.
    /// </summary>
    private bool AddFriendCell(Friend friend, FriendCell.State state, GameObject cellPrefab, Gift gift = null)
    {
        int index = _friendCells.Count;
        if (_friendCells.Count >= kMaxFriendsToDisplay)
        {
            return false;
        }

        if(_currentGiftInboxMode == GiftInboxMode.Send) {
            foreach(var cell in _friendCells) {
                if(cell.Friend == friend) {
                    return true;
                }
            }
        }

        FriendCell g = NGUITools.AddChild(itemGrid.gameObject, cellPrefab.gameObject).GetComponent<FriendCell>();

        //Hook up checkbox
        if (g.GiftingCheckBox != null)
        {
            // Clicks on the checkbox send the OnCheckboxClick message to this dialog, which then
            // refreshes the selector and send buttons.
            var btn = g.GiftingCheckBox.gameObject.AddComponent<UIButtonMessage>();
            btn.target = gameObject;
            btn.functionName = "OnCheckboxClick";
        }

        //Hook up accept button if present
        if(g.AcceptButton != null && g.gameObject.activeSelf) {
            var button = g.AcceptButton.gameObject.GetComponent<SVButtonCallDelegate>();
            button.Clicked += OnAcceptButtonClick;
        }

        g.GiftingCheckBox.isChecked = true;

        string appLine = string.Empty;
        switch (state)
        {
            case FriendCell.State.INVITE:
                g.GiftingCheckBox.isChecked = true;

                // The tier1 app is preferred over the tier2 app. With neither found, appLine stays
                // empty and the cell shows no "plays" text.
                SocialManager.AppCode appToHighlight = ChooseAppToHighlight(friend);
                if (appToHighlight != SocialManager.AppCode.Unknown)
                {
                    string gameName = ZLoc.T("Dialogs", "Game_" + _socialManager.GetAppId(appToHighlight));
                    appLine = ZLoc.T2("Dialogs", "Game_FriendPlays", "game", gameName);
                }
                break;

            case FriendCell.State.SEND_GIFT:
                g.GiftingCheckBox.isChecked = true;
                // Every send cell shares the tab's template gift, and SendOneSameGiftToFriends
                // later takes the gift from the first checked cell.
                g.Gift = _availableGiftsToSend[(int)_currentGiftInboxTab];
                break;

            case FriendCell.State.ACCEPT_GIFT:
                if (g.GiftImage != null && gift != null && gift.iconName != null)
                {
                    g.Gift = gift;
                    g.GiftImage.SetSpriteWithoutResizing(gift.iconName);
                }

                if(gift != null && (g.StandardGiftLabel != null) && (g.ExpirationTimerGiftLabel != null))
                {
                    // A gift with an expiration timestamp shows the countdown label, which
                    // ManageExpirationTimers updates. Other gifts show a static amount label.
                    if(gift.expirationTimestamp > 0)
                    {
                        g.ExpirationTimerGiftLabel.gameObject.transform.parent.gameObject.SetActive(true);
                        g.StandardGiftLabel.gameObject.transform.parent.gameObject.SetActive(false);
                    }
                    else {
                        g.StandardGiftLabel.gameObject.transform.parent.gameObject.SetActive(true);
                        g.ExpirationTimerGiftLabel.gameObject.transform.parent.gameObject.SetActive(false);

                        var inventoryItemsDict = SVProtoDatabase.GetSODictionaryByType<ProtoInventoryItem>();
                        var protoData = SVProtoDatabase.GetDataByTypeAndId<ProtoData>(gift.item);
                        ProtoInventoryItem item;
                        // The item name comes from the inventory item first, then from generic
                        // proto data. If neither is found, the raw text "+count id" is used, for
                        // example "+3 " followed by the item id.
                        if (inventoryItemsDict.TryGetValue(gift.item, out item))
                        {
                            g.StandardGiftLabel.text = ZLoc.T2("Dialogs", "GiftInbox_Inbox_Friend_Cell", "amount", gift.count,
                                                               "itemName", item.GetItemNameToken(gift.count));
                        } else if (protoData != null)
                        {
                            g.StandardGiftLabel.text = ZLoc.T2("Dialogs", "GiftInbox_Inbox_Friend_Cell", "amount", gift.count,
                                                               "itemName", protoData.GetItemNameToken(gift.count));
                        } else {
                            g.StandardGiftLabel.text = "+" + gift.count.ToString() + " " + gift.item;
                        }
                    }
                }

                break;
        }

        g.Setup(friend, state, 0, true, appLine);

        //hack for the time being
        if (!friend.isFriend && g.statusLabel != null)
        {
            g.statusLabel.label.text = ZLoc.T("Dialogs", "Friends_AllianceMember");
        }
        // The cell's name is its index padded to four digits, so the 7th index becomes "0007".
        g.gameObject.name = string.Format("{0:0000}", index);

        //hack for first launch of changes
        if (g.nonGameFriendFrame != null) {
            g.nonGameFriendFrame.SetActive(false);
        }

        // Forwards the cell's input to scrollHitZone so the list can still be dragged from a cell.
        g.ForwardEvents(scrollHitZone);
        _friendCells.Add(g);

        return true;
    }

    /// <summary>
    /// Once a second, updates the countdown label of each expiring inbox gift and stops as soon as
    /// the dialog leaves Inbox mode. For example, a timestamp of 1000 at current time 940 shows 60
    /// seconds. Gifts with timestamp 0 are skipped. A negative remainder calls ShowInbox(true),
    /// which clears and downloads the inbox again. It is started and stopped by name so that
    /// ShowInbox's StopCoroutine string matches.
    /// </summary>
    private IEnumerator ManageExpirationTimers()
    {
        while(true)
        {
            if(_currentGiftInboxMode != GiftInboxMode.Inbox)
            {
                yield break;
            }

            var currentTime = SVTime.CurrentUnix();
            for (var i = 0; i < _friendCells.Count; i++)
            {
                var cell = _friendCells[i];
                if((cell != null) && (cell.ExpirationTimerGiftLabel != null) && cell.Gift != null) {
                    if(cell.Gift.expirationTimestamp == 0) {
                        continue;
                    }

                    var expiresIn = (cell.Gift.expirationTimestamp - currentTime);
                    if (expiresIn < 0)
                    {
                        //gift just expired. Trigger a refresh of the inbox
                        ShowInbox(true);
                    }

                    cell.ExpirationTimerGiftLabel.text = SVTime.SecondsAsFormattedString((int)expiresIn);
                }
            }
            
            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Takes every cell whose AcceptedState exists and is not yet shown, removes its single-accept
    /// handler and sends all of them in one call. The results list is matched back by walking the
    /// cells again with the same filter, taking one result per matching cell in order. Cells beyond
    /// the end of the results are left unchanged. A success shows AcceptedState and a failure shows
    /// FullState.
    /// </summary>
    private void OnAcceptAllClick(GameObject target)
    {
        if (_friendCells == null)
        {
            return;
        }

        var gifts = new List<Gift>(_friendCells.Count);
        var senders = new List<Friend>(_friendCells.Count);
        for(var i = 0; i < _friendCells.Count; i++) {
            var cell = _friendCells[i];
            var gift = cell.Gift;
            if(cell != null && gift != null) {
                if(cell.AcceptedState == null || cell.AcceptedState.gameObject.activeSelf) {
                    continue;
                }

                if(cell.AcceptButton != null) {
                    var button = cell.AcceptButton.GetComponent<SVButtonCallDelegate>();
                    button.Clicked -= OnAcceptButtonClick;
                }
                gifts.Add(gift);
                senders.Add(cell.Friend);
            }
        }

        var currentSuccesses = _giftingManager.AcceptGiftsAndThank(gifts, senders);

        if(currentSuccesses != null) {
            //now check success for each gift
            var currentSuccessIdx = 0;
            for (var i = 0; i < _friendCells.Count; i++)
            {
                var cell = _friendCells[i];
                if(cell == null || cell.Gift == null) {
                    continue;
                }

                if(cell.AcceptedState == null || cell.AcceptedState.gameObject.activeSelf) {
                    continue;
                }

                if (currentSuccessIdx >= currentSuccesses.Count)
                    continue;

                if (currentSuccesses[currentSuccessIdx++])
                {
                    cell.AcceptedState.gameObject.SetActive(true);
                }
                else
                {
                    cell.FullState.gameObject.SetActive(true);
                }
            }
        }

        acceptAllButton.isEnabled = false;
    }

    /// <summary>
    /// The cell is found as the parent of the accept button. The handler is removed after the
    /// accept call so that clicking the same button again does nothing. After that, accept-all is
    /// disabled once every cell shows either its accepted or its full state. A cell that lacks
    /// either object counts as still pending.
    /// </summary>
    private void OnAcceptButtonClick(SVButtonCallDelegate dispatchingComponent) {
        var friendCell = dispatchingComponent.gameObject.transform.parent.gameObject.GetComponent<FriendCell>();
        var gift = friendCell.Gift;

        bool success = _giftingManager.AcceptGiftAndThank(gift, friendCell.Friend);

        dispatchingComponent.Clicked -= OnAcceptButtonClick;
        if (success)
        {
            friendCell.AcceptedState.gameObject.SetActive(true);
        }
        else
        {
            friendCell.FullState.gameObject.SetActive(true);
        }

        var allGiftsAccepted = true;
        for(var i = 0; i < _friendCells.Count; i++)
        {
            var cell = _friendCells[i];
            

            if(cell.AcceptedState == null || cell.FullState == null || 
                (!cell.AcceptedState.gameObject.activeSelf && !cell.FullState.gameObject.activeSelf)) {
                allGiftsAccepted = false;
                break;
            }
        }

        if(allGiftsAccepted)
        {
            acceptAllButton.isEnabled = false;
        }
    }

    /// <summary>
    /// Shows the spinner and sends for the current tab. The result callback does nothing if the
    /// dialog was destroyed (Unity's null check) or the user has since changed mode or tab, so a
    /// late reply cannot redraw a view that is not showing. A successful invite rebuilds
    /// _gameFriends first, running the IsFriendOutdated filter again.
    /// </summary>
    private void OnSendClick(GameObject target)
    {
        var prevGiftInboxTab = _currentGiftInboxTab;
        //determine whether to address each tab differentle
        switch (_currentGiftInboxTab)
        {
            case GiftInboxTab.QuickSpell:
            case GiftInboxTab.SpeedUp:
                ShowSpinner(true);
                SendOneSameGiftToFriends((bool modified) => {
                    if(this == null || _currentGiftInboxMode != GiftInboxMode.Send || _currentGiftInboxTab != prevGiftInboxTab) {
                        return;
                    }
                    ShowSend();
                });
                break;
            case GiftInboxTab.Invitation:
                ShowSpinner(true);
                SendInvites((bool modified) => {
                    if(this == null || _currentGiftInboxMode != GiftInboxMode.Send || _currentGiftInboxTab != prevGiftInboxTab) {
                        return;
                    }

                    if(modified) {
                        UpdateGameFriends();
                    }
                    
                    ShowSend();
                });
                break;
        }
    }

    private void OnInboxClick(GameObject target)
    {
        ShowInbox();
    }

    /// <summary>
    /// Switches to inbox mode, clears the grid and shows the spinner. It stops early and leaves the
    /// spinner showing if Facebook friends aren't ready or a download is already running, and a
    /// later refresh completes the work. Expired gifts are removed before the data is read. With
    /// forceDownload false, the callback runs at once on the data already held.
    /// </summary>
    private void ShowInbox(bool forceDownload = true)
    {
        _currentGiftInboxMode = GiftInboxMode.Inbox;
        sendGroup.gameObject.SetActive(false);
        inboxGroup.gameObject.SetActive(true);

        ShowSpinner();

        StopCoroutine("ManageExpirationTimers");

        // Refresh the grid
        ClearGrid(itemGrid);

        //default
        lblinboxTop.text = ZLoc.T2("Dialogs", "GiftInbox_Inbox_Desc_Default");

        if (!_giftingManager.FacebookFriendsReady || _downloadingInboxBlob)
        {
            return;
        }

        _downloadingInboxBlob = true;

        //remove any expired gifts
        _giftingManager.RemoveExpiredReceivedGifts();

        //use the already downloaded blob unless a download is forced
        if (!forceDownload)
        {
            DownloadInboxCallback(true);
            return;
        }

        _giftingManager.DownloadGiftInboxBlob(DownloadInboxCallback);
    }

    /// <summary>
    /// Clears the download flag and hides the spinner, then stops on failure or if the dialog is
    /// gone. The view is built only if the user is still in Inbox mode, since they may have
    /// switched to Send while waiting. Opening the inbox sets the unread count to zero.
    /// </summary>
    private void DownloadInboxCallback(bool success)
    {
        if(this == null) {
            return;
        }

        _downloadingInboxBlob = false;
        ShowSpinner(false);

        // A failed download builds nothing and marks no gift read.
        if (!success)
        {
            return;
        }
        _inboxDownloaded = true;

        //looks like at this point the gifts have been blob downloaded, so we can infer the inbox
        if (_currentGiftInboxMode == GiftInboxMode.Inbox)
        {
            //now that we downloaded the blob, mark all new gifts in said blob as read
            _giftingManager.NewGiftsCount = 0;

            if (_giftingManager.GiftSenders.Count > 0)
            {
                acceptAllButton.isEnabled = true;
                SetupInboxFriendCells();
                StartCoroutine("ManageExpirationTimers");
            }
            else
            {
                ShowGeneralLabel(true, "GiftInbox_Empty_Inbox");
                acceptAllButton.isEnabled = false;
                lblinboxTop.text = ZLoc.T2("Dialogs", "GiftInbox_Inbox_Desc_Default");
            }
        }
    }

    private void OnInboxBackClick(GameObject target)
    {
        ShowSend();
    }

    /// <summary>
    /// Switches to Send mode. Until Facebook friends are ready, it shows only the spinner, an empty
    /// grid and the tab selection. OnFacebookFriendsReady triggers a refresh that fills the grid
    /// in. Invitation builds the invite list and the item tabs build the castle friends list.
    /// </summary>
    private void ShowSend()
    {
        _currentGiftInboxMode = GiftInboxMode.Send;
        inboxGroup.gameObject.SetActive(false);
        sendGroup.gameObject.SetActive(true);
        ShowGeneralLabel(false);

        // Render a bare grid as we wait for/process data
        if (!_giftingManager.FacebookFriendsReady)
        {
            ShowSpinner();

            // Refresh the grid
            ClearGrid(itemGrid);
            
            SetSelection((int)_currentGiftInboxTab);

            return;
        }
        ShowSpinner(false);

        UpdateInboxLabel();

        // Simple: game friends
        if (_currentGiftInboxTab == GiftInboxTab.Invitation)
        {
            SetupGameFriends();
        }
        else 
        {
            SetupCastleFriends();
        }

        SetSelection((int)_currentGiftInboxTab);
    }

    private void OnCheckboxClick(GameObject target)
    {
        RefreshSelector();
    }

    /// <summary>
    /// Returns true when any cell is checked. An empty list gives false.
    /// </summary>
    private bool IsAnySelected()
    {
        foreach (var c in _friendCells)
        {
            if (c.GiftingCheckBox.isChecked) 
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// With no cells, the selector and send buttons are hidden. Otherwise the selector shows "All"
    /// when nothing is checked and "None" when something is. The send button is enabled only when
    /// at least one cell is checked.
    /// </summary>
    private void RefreshSelector()
    {   
        if (_friendCells.Count <= 0)
        {
            if (selectorButton != null)
            {
                selectorButton.gameObject.SetActive(false);
            }
            if (sendButton != null)
            {
                sendButton.gameObject.SetActive(false);
            }
            return;
        }

        // Button state
        bool showSelectAll = !IsAnySelected();

        // Selector state
        if (selectorButton != null)
        {
            selectorButton.gameObject.SetActive(true);

            var btnAll = selectorButton.transform.Find("All");
            if (btnAll != null)
            {
                btnAll.gameObject.SetActive(showSelectAll);
            }

            var btnNone = selectorButton.transform.Find("None");
            if (btnNone != null)
            {
                btnNone.gameObject.SetActive(!showSelectAll);
            }
        }

        // Send state
        if (sendButton != null)
        {
            sendButton.gameObject.SetActive(true);
            sendButton.isEnabled = !showSelectAll;
        }
    }

    /// <summary>
    /// The visible selector child decides the action. With "All" showing, every cell is checked.
    /// With "None" showing, every cell is unchecked. When the child is missing, it defaults to
    /// checking all.
    /// </summary>
    private void OnSelectClick(GameObject selector)
    {
        bool showSelectAll = true;
        if (selectorButton != null)
        {
            var btnAll = selectorButton.transform.Find("All");
            if (btnAll != null)
            {
                showSelectAll = btnAll.gameObject.activeSelf;
            }
        }

        foreach (var cell in _friendCells)
        {
            if (cell.GiftingCheckBox != null)
            {
                cell.GiftingCheckBox.isChecked = showSelectAll;
            }
        }

        RefreshSelector();
    }

    private SocialManager.AppCode ChooseAppToHighlight(Friend friend)
    {
        var appTocheck = friend.PlaysWhichApp(tier1Apps);
        if (appTocheck != SocialManager.AppCode.Unknown)
        {
            return appTocheck;
        }
        return friend.PlaysWhichApp(tier2Apps);
    }

    /// <summary>
    /// Sends the first checked cell's gift to every checked friend who has a PlayerID. If no one
    /// qualifies or no gift is found, the callback is called at once with false, and OnSendClick
    /// then redraws the tab. Otherwise the grid is cleared while the manager sends and calls back
    /// later.
    /// </summary>
    private void SendOneSameGiftToFriends(Action<bool> callback) {
        var friendsToSendTo = new List<Friend>(0);
        Gift gift = null;
        // Add in the checked game people
        foreach(var cell in _friendCells) {
            if (!cell.GiftingCheckBox.isChecked)
            {
                continue;
            }

            if (cell.Friend == null || string.IsNullOrEmpty(cell.Friend.PlayerID))
            {
                continue;
            }

            if(gift == null && cell.Gift != null){
                gift = cell.Gift;
            }
            friendsToSendTo.Add(cell.Friend);
        }

        if(friendsToSendTo.Count == 0 || gift == null) {
            callback(false);
            return;
        }

        // Refresh the grid
        ClearGrid(itemGrid);

        _giftingManager.SendOneSameGiftToFriends(gift, friendsToSendTo, true, callback);
    }

    /// <summary>
    /// Gathers the FBIDs of checked cells and records each friend as a pending invite before the
    /// Facebook request. The response handler logs errors, reads the comma-separated
    /// "justReceiverIds" and registers those invites. It always clears the pending set and reports
    /// whether anything was registered. For example, "a,b" registers 2 invites and modified becomes
    /// true. A missing key throws inside the try, is logged, and leaves modified false.
    /// </summary>
    private void SendInvites(Action<bool> callback) {
        FbDebug.Log("Sending Invites");

        var FBIDsToSendInvites = new List<string>(0);
        // Add in the checked game people
        foreach (var cell in _friendCells)
        {
            if (!cell.GiftingCheckBox.isChecked)
            {
                continue;
            }

            if (string.IsNullOrEmpty(cell.Friend.FBID))
            {
                continue;
            }
            FBIDsToSendInvites.Add(cell.Friend.FBID);

            _pendingFbInvites[cell.Friend.FBID] = cell.Friend;
        }

        //sentinel test
        if (FBIDsToSendInvites.Count > 0)
        {
            Debug.LogWarning("Sending invites");
            Debug.LogWarning("Sending invites checkpoint 2 NOT USE_FBSDK");
            var title = ZLoc.T2("Dialogs", "MFS_FB_Title");
            FacebookAuth.InviteFriends(FBIDsToSendInvites.ToArray(), title, title, delegate(Dictionary<string, object> data, string errorMessage) {
                // Response might be a problem
                bool modified = false;
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    Debug.LogError("SendInvites - InviteFriends errors: " + errorMessage);
                }
                else if (data == null)
                {
                    Debug.LogError("SendInvites - InviteFriends failed.");
                }
                else if(data.ContainsKey("requestIdAndReceiverIds"))
                {
                    // Handle success
                    try
                    {
                        var requestIdAndReceiverIds = new List<string>(data.GetOrThrow<string>("requestIdAndReceiverIds").Split(','));
                        var justReceiverIds = new List<string>(data.GetOrThrow<string>("justReceiverIds").Split(','));
                        modified = RegisterInvites(justReceiverIds) > 0;
                    }
                    catch(Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
                _pendingFbInvites.Clear();
                callback(modified);
            });
        }
        else
        {
            callback(false);
        }
    }

    /// <summary>
    /// Records the invite time for the given receivers under "SpeedSpell", tagged "autopop" when
    /// the dialog was autopopped. It returns the number of ids passed in.
    /// </summary>
    private int RegisterInvites(List<string> justReceiverIds)
    {
        if (justReceiverIds.Count > 0)
        {
            _socialManager.SetFriendInviteTime(justReceiverIds, "SpeedSpell", _isAutopop ? "autopop" : "");
        }
        return justReceiverIds.Count;
    }
}
