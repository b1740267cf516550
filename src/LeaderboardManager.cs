using System;
using System.Collections;
using System.Collections.Generic;
using Wellezo.Zdk;
using Wellezo.Zdk.ZMiniJSON;
using UnityEngine;

// This class is the main object that sets up leaderboards and deals with creating specific
// SVLeaderboards for any specific leaderboard
public class LeaderboardManager : SVSingletonBehaviour<LeaderboardManager>, IUserBlobCallbacks2 {
    /// <summary>
    /// Upper bound on the app-user friends queried in GetFriendsScores; alliance members are added
    /// on top of it and are not counted.
    /// </summary>
    const int _kMaxFriendsToCache = 50;

    // Constant values
    const string _kCheaterTier = "cx";
    private bool _mustShowMOTD;

    // Constants
    const string _kMOTDPrefabName = "UIPrefabFolder/LeaderboardMOTD";
    /// <summary>
    /// Separates the stored key prefix from the proto leaderboard id. LeaderboardID and
    /// GetLeaderboardData strip everything up to the last occurrence so the id matches the proto
    /// database.
    /// </summary>
    const string _kLeaderboardSeparator = "---";

    // Prefix of the leaderboard key
    private static string _leaderboardTemplate = "5x6---";

    // Enums for tasks and states
    public enum TaskTypes { None, Collect };
    public enum State {
        None,           // The default "NO IDEA WHAT'S GOING ON" state
        NoDLCBundle,    // The current running or previous leaderboard doesn't have a required leaderboard DLC bundle
        Active,         // A leaderboard is active
        Over,           // Awaiting next leaderboard
        HasRewardsToShow,   // There are rewards/loots to be shown
    }
    private State _currentState;
    public State CurrentState { get { return _currentState; } }

    // Key of the current leaderboard
    private string _leaderboardKey;
    /// <summary>
    /// Returns the proto id part of _leaderboardKey, or an empty string when no leaderboard has
    /// been stored yet. FindCurrentLeaderboardBasedOnTimestamp compares this value against proto
    /// keys.
    /// </summary>
    public string LeaderboardID {
        get {
            if (string.IsNullOrEmpty(_leaderboardKey)) {
                return string.Empty;
            }
            string leaderboardID = _leaderboardKey;
            if (leaderboardID.Contains(_kLeaderboardSeparator)) {
                int index = leaderboardID.LastIndexOf(_kLeaderboardSeparator + _kLeaderboardSeparator.Length);
                if (index < leaderboardID.Length)
                    leaderboardID = leaderboardID.Substring(leaderboardID.LastIndexOf(_kLeaderboardSeparator) + _kLeaderboardSeparator.Length);
            }
            return leaderboardID;
        }
    }
    List<ProtoLeaderboardTask> _currentTaskList; // Tasks defined for the leaderboards for our tier
    public List<ProtoLeaderboardTask> CurrentTaskList { get { return _currentTaskList; } }
    List<ProtoLeaderboardTierReward> _currentRewardList; // Rewards defined for the leaderboards for our tier
    public List<ProtoLeaderboardTierReward> CurrentRewardList { get { return _currentRewardList; } }

    // Extra Data
    public class Extra {
        /// <summary>
        /// Capitalised keys ("Level", "Picture", "Guild") are the online extra-data format read
        /// back by GetExtraObject. Save/Load use lowercase keys for the local blob, so the two
        /// formats are not interchangeable.
        /// </summary>
        const string EXTRA_DATA_FORMAT = "{{\"name\":\"{0}\",\"Level\":{1},\"Picture\":\"{2}\",\"Guild\":\"{3}\"}}";

        public string name = string.Empty;
        public int level = 0;
        public string picture = string.Empty;
        public string guild = string.Empty;

        /// <summary>
        /// Local save format only; it uses lowercase keys, unlike GetExtraString.
        /// </summary>
        public Dictionary<string, object> Save() {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict["name"] = name;
            dict["picture"] = picture;
            dict["level"] = level;
            dict["guild"] = guild;
            return dict;
        }

        /// <summary>
        /// Anything that is not a dictionary is ignored and keeps the current values; missing keys
        /// fall back to empty or 0.
        /// </summary>
        public void Load(object extraObj) {
            Dictionary<string, object> dict = extraObj as Dictionary<string, object>;
            if (dict != null) {
                name = dict.GetOrDefault("name", string.Empty);
                picture = dict.GetOrDefault("picture", string.Empty);
                level = dict.GetOrDefault("level", 0);
                guild = dict.GetOrDefault("guild", string.Empty);
            }
        }

        public string GetExtraString() {
            return string.Format(EXTRA_DATA_FORMAT, name, level, picture, guild);
        }

        /// <summary>
        /// Parses the string produced by GetExtraString, so the keys must match EXTRA_DATA_FORMAT's
        /// capitalisation. The cast throws if the JSON is not an object.
        /// </summary>
        public static Extra GetExtraObject(string extraField) {
            Extra extra = new Extra();
            Dictionary<string, object> dict = (Dictionary<string, object>)Json.Deserialize(extraField);
            if (dict != null) {
                extra.name = dict.GetOrDefault("name", string.Empty);
                extra.picture = dict.GetOrDefault("Picture", string.Empty);
                extra.level = dict.GetOrDefault("Level", 0);
                extra.guild = dict.GetOrDefault("Guild", string.Empty);
            }
            return extra;
        }
    };
    Extra _extraField = new Extra();
    public Extra ExtraField { get { return _extraField; } }

    // Icon for current leaderboard
    string _currentIcon;
    public string CurrentIcon { get { return _currentIcon; } }

    // ToolTip for current leaderboard
    string _currentTooltip;
    public string CurrentTooltip { get { return _currentTooltip; } }

    // Challenge details for current leaderboard
    string _currentChallengeName = string.Empty;
    public string CurrentChallengeName { get { return _currentChallengeName; } }
    string _currentChallengeType = string.Empty;
    public string CurrentChallengeType { get { return _currentChallengeType; } }

    // Rewards have given out
    bool _rewarded = false;
    bool _rewardLootTableString = false;

    // MOTD of current leaderboard and associated flags
    string _currentMOTDText;
    public string CurrentMOTDText { get { return _currentMOTDText; } }

    // Score board for the current leaderboard
    private SODictionary<long> _prevGlobalBoard = new SODictionary<long>();
    public SODictionary<long> PrevGlobalBoard { get { return _prevGlobalBoard; } }
    List<Wellezo.Zdk.LeaderboardsV2Model.LeaderboardPlayerData> _currentGlobalBoard;
    public List<Wellezo.Zdk.LeaderboardsV2Model.LeaderboardPlayerData> CurrentScoreboard {
        get {
            // Fires an asynchronous refresh and returns whatever is cached now. The first reads
            // can return null or a stale board until the request completes.
            GetScoreboard(null); // Cache!
            return _currentGlobalBoard;
        }
    }
    
    List<Wellezo.Zdk.LeaderboardsV2Model.LeaderboardPlayerData> _friendsScoreboard = new List<Wellezo.Zdk.LeaderboardsV2Model.LeaderboardPlayerData>(0);
    public List<Wellezo.Zdk.LeaderboardsV2Model.LeaderboardPlayerData> FriendsScoreboard {
        get {
            // Same pattern as CurrentScoreboard: it triggers a refresh and returns the last
            // successful result, which starts as an empty list.
            GetFriendsScores();
            return _friendsScoreboard;
        }
    }    

    // Our current score
    long _currentScore;
    public long CurrentScore { get { return _currentScore; } }
    /// <summary>
    /// Looks up the player's row in the cached global board and caches the rank. When the player is
    /// not on the board, the last known rank (0 initially) is returned.
    /// </summary>
    public long CurrentRank {
        get {
            if (_currentGlobalBoard != null) {
                for (int i = 0; i < _currentGlobalBoard.Count; i++) {
                    if (_currentGlobalBoard[i].PlayerId == SVGameManager.PlayerID.ToString()) {
                        _currentRank = _currentGlobalBoard[i].Rank;
                        return _currentRank;
                    }
                }
            }
            return _currentRank;
        }
    }
    
    long _currentRank;
    long _leaderboardSize;
    /// <summary>
    /// Remembers the last non-zero cardinality so that a refresh reporting 0 does not shrink the
    /// reward rank ranges to nothing.
    /// </summary>
    public long LeaderboardSize {
        get {
            if (CurrentLeaderboard == null)
                return 0;
            if (CurrentLeaderboard.Cardinality != 0)
                _leaderboardSize = CurrentLeaderboard.Cardinality;
            return _leaderboardSize;
        }
    }

    /// <summary>
    /// Built lazily once both tier and key exist, and rebuilt whenever _leaderboardKey changes.
    /// Without a tier or key this stays null, which makes CheckLeaderboard fail and turns every
    /// online call into a no-op.
    /// </summary>
    public SVLeaderboardDAO CurrentLeaderboard {
        get {
            if (_currentLeaderboardDAO == null &&
                    !string.IsNullOrEmpty(_tier) && !string.IsNullOrEmpty(_leaderboardKey)) {
                _currentLeaderboardDAO = new SVLeaderboardDAO(_leaderboardKey, _tier, _extraField.GetExtraString);
            } else if (_currentLeaderboardDAO != null && _currentLeaderboardDAO.LeaderboardName != _leaderboardKey) {
                _currentLeaderboardDAO = new SVLeaderboardDAO(_leaderboardKey, _tier, _extraField.GetExtraString);
            }
            return _currentLeaderboardDAO;
        }
    }
    SVLeaderboardDAO _currentLeaderboardDAO;

    // User's tier for current leaderboard
    private string _tier;

    // Leaderboard connection status util flags
    bool _isOnline = false;

    SODictionary<bool> _finishedLeaderboards = new SODictionary<bool>();

    // Leaderboard max score
    long _leaderboardMaxPoints = long.MaxValue;

    // We wanda call this on start
    bool _setScoreOnFriendsReady = true;

    /// <summary>
    /// Set only after the startup coroutine has both posted the score and fetched the board, and it
    /// still requires live network status.
    /// </summary>
    public bool IsOnline { get { return _isOnline && SVNetStatus.IsOnline(); } }

    /// <summary>
    /// Requires both the runtime switch and the level gate. With no level manager the feature
    /// counts as locked.
    /// </summary>
    public static bool IsUnlocked {
        get {
            if (!SVZRuntime.Values.GetOrDefault<bool>("LeaderboardEnabled", false))
                return false;
            if (SVSingletonBehaviour<SVLevelManager>.Instance != null)
                return SVSingletonBehaviour<SVLevelManager>.Instance.Level >= LevelGate;
            return false;
        }
    }

    public static int LevelGate {
        get { return (int)SVProtoDatabase.GetSetting("LeaderboardLevelGate"); }
    }

    public long LeaderboardTime {
        get {
            return SVTime.CurrentUnix();
        }
    }

#region Unity functions
    // Awake is called before Start
    public void Awake() {
        // Registers before the blob is restored, so RestoreFromBlobData fills the key, tier and
        // score ahead of OnGameDidLoad.
        SVSingletonBehaviour<SVGameManager>.Instance.RegisterComponentForUserBlob(this);
        SVEngineNotifications.ResourceChanged += new SVEngineNotifications.ResourceChangedHandler(ResourceChangedCallback);
        SVLevelManager.LevelUp += new LevelUpHandler(OnLevelUp);

        ProtoExpressionInit();
    }

    // Start
    private void Start() {
        SVEngineNotifications.GameDidLoad += new Action(OnGameDidLoad);
        SocialManager.OnFacebookFriendsReady += OnFacebookFriendsReady;
    }

    // Game did load, this is where we set up the leaderboard
    void OnGameDidLoad() {
        // start the monitoring of the current active leaderboard as soon as the game starts
        StartCoroutine(MonitorCurrentActiveLeaderboard());

        // find out what the current leaderboard is based on the timestamp
        FindCurrentLeaderboardBasedOnTimestamp();

        // Set up our leaderboards
        SetupCurrentLeaderboard();
        // Started after setup so CurrentLeaderboard has a key and tier to connect with.
        StartCoroutine(MonitorLeaderboardStartupConnection());
    }

    // Called when facebook friends are ready, do a couple of things
    void OnFacebookFriendsReady() {
        if (SVSingletonBehaviour<SocialManager>.Instance == null) {
            return;
        }

        if (_extraField == null) {
            _extraField = new Extra();
        }
        if (!string.IsNullOrEmpty(SVSingletonBehaviour<SocialManager>.Instance.AnonymousPlayerName)) {
            _extraField.name = SVSingletonBehaviour<SocialManager>.Instance.AnonymousPlayerName;
        }
        if (!string.IsNullOrEmpty(SVGameManager.FacebookID)) {
            _extraField.picture = "http://graph.facebook.com/" + SVGameManager.FacebookID + "/picture?type=large";
        }

        // If this is the first Facebook friends ready callback from the game (thanks Facebook for repeated calls!)
        if (_setScoreOnFriendsReady && _currentState == State.Active) {
            SetScore(_currentScore, null, true);
            _setScoreOnFriendsReady = false;
        }
        GetFriendsScores();
        SVGameManager.SaveGameProgress();
    }

    // OnLevelUp
    private void OnLevelUp(SVLevelManager levelManager, ProtoLevel protoLevel) {
        // Fires exactly at the gate level so the leaderboard appears on the level-up that unlocks
        // it rather than up to a minute later.
        if (levelManager.Level == LevelGate) {
            FindCurrentLeaderboardBasedOnTimestamp();
        }
    }

    // OnDestroy
    void OnDestroy() {
        SVEngineNotifications.ResourceChanged -= new SVEngineNotifications.ResourceChangedHandler(ResourceChangedCallback);
        SVEngineNotifications.GameDidLoad -= OnGameDidLoad;
        SocialManager.OnFacebookFriendsReady -= OnFacebookFriendsReady;
        SVLevelManager.LevelUp -= new LevelUpHandler(OnLevelUp);
    }
#endregion

#region Blob Functions
    /// <summary>
    /// The key and tier are saved along with the score so a restart keeps the player in the same
    /// season and tier instead of re-rolling the tier.
    /// </summary>
    public Dictionary<string, object> GetBlobDataToSave() {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict["leaderboardKey"] = _leaderboardKey;
        dict["tier"] = _tier;
        dict["score"] = _currentScore;
        dict["prevGlobalBoard"] = _prevGlobalBoard;
        dict["finishedLeaderboards"] = _finishedLeaderboards;
        if (_extraField != null) {
            dict["extra"] = _extraField.Save();
        }

        return dict;
    }

    /// <summary>
    /// An empty key or tier after restore makes the next timestamp check treat the season as new.
    /// </summary>
    public void RestoreFromBlobData(Dictionary<string, object> dict) {
        _leaderboardKey = dict.GetOrDefault("leaderboardKey", string.Empty);
        _tier = dict.GetOrDefault("tier", string.Empty);
        _currentScore = dict.GetOrDefault("score", _currentScore);

        // A malformed extra, previous-board or finished-leaderboard entry stops the restore at
        // that point. Whatever was already loaded is kept, and the exception is swallowed.
        try {
            object obj;
            if (dict.TryGetValue("extra", out obj)) {
                _extraField.Load(obj);
            }

            if (dict.TryGetValue("prevGlobalBoard", out obj)) {
                Dictionary<string, object> prevGlobalBoard = obj as Dictionary<string, object>;
                if (prevGlobalBoard != null) {
                    foreach (var kvp in prevGlobalBoard) {
                        _prevGlobalBoard[kvp.Key] = Convert.ToInt64(kvp.Value);
                    }
                }
            }
            if (dict.TryGetValue("finishedLeaderboards", out obj)) {
                Dictionary<string, object> finishedLeaderboards = obj as Dictionary<string, object>;
                if (finishedLeaderboards != null) {
                    foreach (var kvp in finishedLeaderboards) {
                        _finishedLeaderboards[kvp.Key] = Convert.ToBoolean(kvp.Value);
                    }
                }
            }
        } catch {}
    }
#endregion

#region Setup Functions
    // Clears and resets all the leaderboard variables for a new leaderboard
    void ResetCurrentLeaderboard() {
        // _leaderboardKey is left alone here because the caller sets it just before. The cached
        // DAO is dropped so CurrentLeaderboard rebuilds it with the new tier.
        _tier = string.Empty;
        _currentScore = 0;
        _prevGlobalBoard = new SODictionary<long>();
        _currentLeaderboardDAO = null;
        SVGameManager.SaveGameProgress();
    }

    // Sets up the internal structures, will be called whenever the current leaderboard changes
    void SetupCurrentLeaderboard() {
        // The tier must exist before CheckLeaderboard, because CurrentLeaderboard is null without
        // it. Rewards are filtered by that tier.
        SetupTier();
        CheckLeaderboard();
        SetupCurrentTasks();
        SetupCurrentRewards();

        // Update Icon and ToolTip and challenge settings
        if (CurrentLeaderboard != null) {
            ProtoLeaderboard leaderboardData = GetLeaderboardData(CurrentLeaderboard.LeaderboardName);
            if (leaderboardData != null) {
                _currentTooltip = leaderboardData.leaderboardToolTip;
                _currentIcon = leaderboardData.leaderboardIcon;
                _currentChallengeName = leaderboardData.leaderboardChallengeName;
                _currentChallengeType = leaderboardData.leaderboardChallengeType;
                _currentMOTDText = leaderboardData.leaderboardMOTDText;
                // A max of 0 or less means no cap, so the limit is long.MaxValue and SetScore
                // never reroutes to the cheater tier.
                if (leaderboardData.leaderboardMaxPoints > 0) {
                    _leaderboardMaxPoints = leaderboardData.leaderboardMaxPoints;
                } else {
                    _leaderboardMaxPoints = long.MaxValue;
                }
            }
        }
    }

    // Called to setup user tier
    void SetupTier(string tierToBeSet = "") {
        // If there is no tier setup yet, run through the tier setup business logic
        if (string.IsNullOrEmpty(_tier) && string.IsNullOrEmpty(tierToBeSet)) {
            if (SVSingletonBehaviour<CheatManager>.Instance.IsCheater) {
                _tier = _kCheaterTier;
                return;
            }
            const int kBaseTier = 1;
            const int kMaxExperimentTier = 5;
            const int kTierPerLevels = 5;
            const int kLevelTierStart = 16;

            // The tier is "<experiment>-<level band>". The experiment variant is clamped to 1..5.
            // The level band is (level - 16) / 5 + 1, clamped to 1..6. For example, level 26 gives
            // (10 / 5) + 1 = 3. Level 10 gives -6 / 5 = -1 under integer division, so 0, which
            // clamps to 1. Level 60 gives 9, which clamps to 6.
            int experimentTier = Mathf.Clamp(ExperimentManager.GetExperimentVariant("castlem_leaderboard_tier"), kBaseTier, kMaxExperimentTier);
            int levelTier = kBaseTier;
            if (SVSingletonBehaviour<SVLevelManager>.Instance != null) {
                levelTier = Mathf.Clamp((SVSingletonBehaviour<SVLevelManager>.Instance.Level - kLevelTierStart) / kTierPerLevels + 1, kBaseTier, 6);
            }
            _tier = experimentTier + "-" + levelTier;
            SVGameManager.SaveGameProgress();
        } else if (!string.IsNullOrEmpty(tierToBeSet)) {
            _tier = tierToBeSet;
            SVGameManager.SaveGameProgress();
        }
    }
#endregion

#region Monitor Functions

    // Coroutine that will use Timers and Online Status to ensure we're always connected
    IEnumerator MonitorLeaderboardStartupConnection() {
        // No need to get leaderboards if user is not unlocked
        if (SVSingletonBehaviour<SVLevelManager>.Instance == null || SVSingletonBehaviour<SVLevelManager>.Instance.Level < LevelGate) {
            yield break;
        }

        // The "trying" flags keep the 5-second loop from issuing a second request while one is
        // still pending. A failed callback clears its flag so the next pass retries.
        bool gotScoreboard = false;
        bool scoreSet = false;
        bool tryingToSetScore = false;
        bool tryingToGetScoreboard = false;
        while (true) {
            // Stays false until both the score and the board have succeeded, so
            // ShowLeaderboardMOTD defers the popup until then.
            _isOnline = false;

            // If we're not connected, then retry
            if (!CheckLeaderboard()) {
                yield return new WaitForSeconds(10f);
                continue;
            }

            if (SVNetStatus.IsOnline()) {
                if (!scoreSet && !tryingToSetScore) {
                    tryingToSetScore = true;
                    SetScore(_currentScore, (success) => {
                                if (success) {
                                    scoreSet = true;
                                } else {
                                    tryingToSetScore = false;
                                }
                            }, true);
                }
                if (!gotScoreboard && !tryingToGetScoreboard) {
                    tryingToGetScoreboard = true;
                    GetScoreboard((success, data) => {
                        if (success && !gotScoreboard) {
                            // The score is posted again once the board is reachable; the first
                            // post ran before the board was known to respond.
                            SetScore(_currentScore, null);
                            gotScoreboard = true;
                        } else {
                            tryingToGetScoreboard = false;
                        }
                    });
                }
            }

            // If we've setup score, scoreboard and we're online...
            if (gotScoreboard && scoreSet) {
                _isOnline = true;
                // Shows a MOTD that ShowLeaderboardMOTD deferred while offline.
                if (_mustShowMOTD) {
                    ShowLeaderboardMOTD();
                    _mustShowMOTD = false;
                }
                yield break;
            } // else we're offline / didn't respond in time, keep trying

            yield return new WaitForSeconds(5f);
        }
    }

    // Coroutine that will use Timers to find out what the current running leaderboard is based on current timestamp
    IEnumerator MonitorCurrentActiveLeaderboard() {
        while (true) {
            yield return new WaitForSeconds(60);
            FindCurrentLeaderboardBasedOnTimestamp();
        }
    }

    /// <summary>
    /// Maps the current time to a state. Inside a season without its bundle: NoDLCBundle. Between
    /// seasons with an unfinished stored season: HasRewardsToShow. A new season with the stored one
    /// finished (or none stored): the reset path. The same season: Active, or Over once finished.
    /// </summary>
    public void FindCurrentLeaderboardBasedOnTimestamp() {
        if (!IsUnlocked) {
            // No leaderboards until they've reached the required level
            return;
        }

        long currentTimestamp = LeaderboardTime;

        // find out what the current leaderboard should be based on timestamps
        SODictionary<ProtoLeaderboard> leaderboards = SVProtoDatabase.GetSODictionaryByType<ProtoLeaderboard>(true);
        string currentLeaderboardKey = string.Empty;
        foreach (KeyValuePair<string, ProtoLeaderboard> leaderboardKVP in leaderboards) {
            // Both ends are inclusive, and the first matching proto wins if windows overlap.
            if (currentTimestamp >= leaderboardKVP.Value.leaderboardStartTimeStamp &&
                    currentTimestamp <= leaderboardKVP.Value.leaderboardStartTimeStamp + leaderboardKVP.Value.leaderboardDuration) {
                currentLeaderboardKey = leaderboardKVP.Key;
                break;
            }
        }

        // If we are currently within a valid leaderboard but no DLC bundle available (and not necessarily going to
        // be while we're playing, show a dialog telling user that they need to up to playing with the latest DLC downloaded
        if (!string.IsNullOrEmpty(currentLeaderboardKey) && !IsDLCBundleAvailable(currentLeaderboardKey)) {
            _currentState = State.NoDLCBundle;
            return;
        }

        // No season is running. An unfinished stored season still owes rewards, so its rank is
        // fetched for GetAppropriateRewardTier.
        if (currentLeaderboardKey == string.Empty) {
            // We are awaiting the new leaderboard to start, no current leaderboards happening right now
            bool leaderboardFinished = _finishedLeaderboards.GetOrDefault(LeaderboardID, false);
            if (!leaderboardFinished && LeaderboardID != string.Empty) {
                // We have not finished this current leaderboard yet, check if we have rewards to hand out
                GetScoreboard(null); // will cache the player's rank
                _currentState = State.HasRewardsToShow;
            } else if (!string.IsNullOrEmpty(LeaderboardID)) {
                // Make sure we have the latest DLC available before showing Over state
                if (!IsDLCBundleAvailable(LeaderboardID)) {
                    _currentState = State.NoDLCBundle;
                } else {
                    _currentState = State.Over;
                }
            } else {
                _currentState = State.None;
            }
        } else if (currentLeaderboardKey != LeaderboardID) {
            // New leaderboard that is different from our locally stored away leaderboard key
            // first check if we have already finished that leaderboard, received rewards, stored away the leaderboard ID.. blah blah
            bool leaderboardFinished = _finishedLeaderboards.GetOrDefault(LeaderboardID, false);
            // Only switches to the new season after the previous one was rewarded, so rewards are
            // never skipped. Otherwise rewards are shown first, and
            // RewardPlayerAndFinishLeaderboard re-runs this check.
            if (leaderboardFinished || string.IsNullOrEmpty(LeaderboardID)) {
                // reset leaderboards and initialize them
                _currentState = State.Active;
                // The key must be set before reset and setup, since CurrentLeaderboard, the tasks
                // and the rewards all derive from it.
                _leaderboardKey = _leaderboardTemplate + currentLeaderboardKey;
                ResetCurrentLeaderboard();
                SetupCurrentLeaderboard();
                StartCoroutine(MonitorLeaderboardStartupConnection());
                ShowLeaderboardMOTD();
            } else {
                GetScoreboard(null);
                _currentState = State.HasRewardsToShow;
            }
        } else if (currentLeaderboardKey == LeaderboardID) {
            bool leaderboardFinished = _finishedLeaderboards.GetOrDefault(LeaderboardID, false);
            if (!leaderboardFinished) {
                _currentState = State.Active;
            } else { // we're in between leaderboards, awaiting the start of the next!
                _currentState = State.Over;
            }
        }
    }
#endregion
    
#region Reward Functions
    // Called when we have identified that a leaderboard season has ended and the 
    // user can collect loot reward if s/he has qualified
    public void RewardPlayerAndFinishLeaderboard() {
        // dole out rewards
        Dictionary<string, int> doobers = GetAppropriateRewardDoobers();
        if (doobers != null) {
            SODictionary<ProtoInventoryItem> protoInventoryItems = SVProtoDatabase.GetSODictionaryByType<ProtoInventoryItem>(true);
            foreach (KeyValuePair<string, int> rewardDoobLootTuple in doobers) {
                ProtoInventoryItem inventoryItem;
                if (protoInventoryItems != null && protoInventoryItems.TryGetValue(rewardDoobLootTuple.Key, out inventoryItem)) {
                    // This is a currency reward!
                    GameInventoryManager.Instance.Add(GameInventoryManager.Currency, rewardDoobLootTuple.Key, rewardDoobLootTuple.Value, "leaderboard/reward");
                } else {
                    // Check if reward is a finite item
                    IProtoMarketItem marketItem = SVProtoDatabase.GetDataByTypeAndId<IProtoMarketItem>(rewardDoobLootTuple.Key);
                    if (marketItem != null && !string.IsNullOrEmpty(_leaderboardKey)) {
                        IncrementCollectedItemCountFlag(LeaderboardID, rewardDoobLootTuple.Key, rewardDoobLootTuple.Value);
                    }
                }
            }
        }
        // Written even when there were no rewards, so the player moves on to the next season.
        _finishedLeaderboards[LeaderboardID] = true;
        FindCurrentLeaderboardBasedOnTimestamp(); // Update leaderboard info from timestamps to get next leaderboard
        SVGameManager.SaveGameProgress();
    }

    // Popup the leaderboard MOTD
    private void ShowLeaderboardMOTD() {
        // When offline, the popup is remembered and shown by MonitorLeaderboardStartupConnection
        // once it connects.
        if (!_isOnline) {
            _mustShowMOTD = true;
            return;
        }
        try {
            SVSingletonBehaviour<DialogManager>.Instance.QueueDialogByName(_kMOTDPrefabName, delegate(SVDialog dialog) {
                if (dialog != null) {
                    LeaderboardMOTD leaderboardMOTD = dialog.GetComponent<LeaderboardMOTD>();
                    if (leaderboardMOTD != null) {
                        leaderboardMOTD.Setup(CurrentMOTDText);
                    }
                }
            });
        } catch (Exception) {
            // No MOTD prefab in DLC, nay problem
        }
    }
#endregion

#region Set/Get Functions
    bool CheckLeaderboard() {
        return CurrentLeaderboard != null && IsUnlocked;
    }

    // Set Score
    public void SetScore(long newScore, Action<bool> callback, bool bypassTimeCheck = false) {
        if (CheckLeaderboard()) {
            // A score above the cap moves the player to the cheater tier and rebuilds the DAO, so
            // this post and every later one land in that tier instead of the real one.
            if (newScore > _leaderboardMaxPoints && _tier != _kCheaterTier) {
                SetupTier(_kCheaterTier);
                _currentLeaderboardDAO = new SVLeaderboardDAO(_leaderboardKey, _tier, _extraField.GetExtraString);
                SVGameNotifications.RaiseCheatDetected(CheatManager.CheatTypes.Leaderboard);
            }
            
            CurrentLeaderboard.SetScore(newScore, delegate(bool success) {
                if (callback != null) {
                    callback(success);
                }
            }, bypassTimeCheck);
        } else if (callback != null) {
            callback(false);
        }
    }     

    // Get the scoreboard.  What other things did you expect it to do?
    public void GetScoreboard(Action<bool, List<Wellezo.Zdk.LeaderboardsV2Model.LeaderboardPlayerData>> callback) {
        if (CheckLeaderboard()) {
            // add up all the rankPercentiles and make a list
            float percentile = 0.0f;
            List<float> rankPercentiles = new List<float>(6);
            rankPercentiles.Add(percentile);
            if (CurrentRewardList != null) {
                for (int i = 0; i < CurrentRewardList.Count; i++) {
                    percentile += CurrentRewardList[i].leaderboardRankPercentile;
                    rankPercentiles.Add(percentile);
                }
            }
            CurrentLeaderboard.GetScoreboardData(rankPercentiles, delegate(bool success, List<Wellezo.Zdk.LeaderboardsV2Model.LeaderboardPlayerData> data) {
                if (success) {
                    // A failed fetch keeps the previous board, so CurrentRank can still be
                    // resolved from it.
                    _currentGlobalBoard = data;
                }
                if (callback != null) {
                    callback(success, data);
                }
            });
        } else if (callback != null) {
            callback(false, null);
        } // else, we're not online so don't mess with it
    }

    // Retrieve/Update Friends Score
    void GetFriendsScores() {
        if (CheckLeaderboard()) {
            // Query Friends scores
            List<string> playerIds = new List<string>(0);
            IEnumerable<Friend> appUserFriends = SVSingletonBehaviour<SocialManager>.Instance.AppUserFriends.Values;
            AllianceInfo alliance = AllianceManager.CurrentAlliance;
            int leaderboardFriendsCount = 0;
            if (appUserFriends != null) {
                foreach (Friend anAppUserFriend in appUserFriends) {
                    // The Leaderboard supports only 50.
                    if (leaderboardFriendsCount >= _kMaxFriendsToCache) {
                        break;
                    }

                    // Friends without a player id use their anonymous player id (ZID) instead.
                    string playerId = string.IsNullOrEmpty(anAppUserFriend.PlayerID) ? anAppUserFriend.ZID : anAppUserFriend.PlayerID;
                    if (string.IsNullOrEmpty(anAppUserFriend.Name) || anAppUserFriend.Name.Trim() == string.Empty || string.IsNullOrEmpty(playerId)) {
                        // No Name/ID.. Not added to the leaderboard
                        continue;
                    }
                    // Friends below the leaderboard level gate are not added
                    if (anAppUserFriend.Level < LevelGate) { 
                        continue;
                    }
                    playerIds.Add(playerId);
                    leaderboardFriendsCount++;
                }
            }
            // Alliance members do not go through the name, level or cap checks that friends do.
            if (alliance != null && alliance.Members != null) {
                // Adding Alliance Members to leaderboard list
                foreach (AllianceMemberInfo member in alliance.Members) {
                    if (member.FriendInfo != null) {
                        string playerId = string.IsNullOrEmpty(member.FriendInfo.PlayerID) ? member.FriendInfo.ZID : member.FriendInfo.PlayerID;
                        if (!string.IsNullOrEmpty(playerId)) {
                            playerIds.Add(playerId);
                        }
                    }
                }
            }

            // Get scores for all appUsersAndFriends
            CurrentLeaderboard.GetScoresForPlayers(playerIds, delegate(bool success, List<Wellezo.Zdk.LeaderboardsV2Model.LeaderboardPlayerData> data) {
                if (success) {
                    _friendsScoreboard = data;
                }
            });
        } // else, we're not online so don't mess with it
    }

    // Gets Leaderboard expiration ts
    public long GetExpirationTimestamp() {
        if (CurrentLeaderboard != null) {
            ProtoLeaderboard leaderboardData = GetLeaderboardData(CurrentLeaderboard.LeaderboardName);
            if (leaderboardData != null) {
                long leaderboardExpirationTimestamp = leaderboardData.leaderboardStartTimeStamp + leaderboardData.leaderboardDuration;
                return leaderboardExpirationTimestamp;
            }
        }
        return 0;
    }

    public string GetLeaderboardChallengeTip() {
        if (CurrentLeaderboard != null) {
            ProtoLeaderboard leaderboardData = GetLeaderboardData(CurrentLeaderboard.LeaderboardName);
            if (leaderboardData != null) {
                return leaderboardData.leaderboardChallengeTip;
            }
        }
        return null;
    }

    public string GetLeaderboardTooltip() {
        if (CurrentLeaderboard != null) {
            ProtoLeaderboard leaderboardData = GetLeaderboardData(CurrentLeaderboard.LeaderboardName);
            if (leaderboardData != null) {
                return leaderboardData.leaderboardToolTip;
            }
        }
        return null;
    }
#endregion

#region DLC Bundle Functions

    // Checks if DLC bundle which is defined for the leaderboard is available on device
    // Returns true if no DLC bundle is defined in the leaderboard proto, false if bundle is defined but not on device
    public bool IsDLCBundleAvailable(string currentLeaderboardKey) {
        ProtoLeaderboard protoLeaderboard = SVProtoDatabase.GetDataByTypeAndId<ProtoLeaderboard>(currentLeaderboardKey);
        if (protoLeaderboard == null) {
            return false;
        }
        string bundleNameAndVersion = protoLeaderboard.DLCBundleAndVersion;
        if (string.IsNullOrEmpty(bundleNameAndVersion)) { // If no DLC bundle defined in leaderboard, then true
            return true;
        }
        // Format: "bundlename,version"
        string[] bundleAndVersion = bundleNameAndVersion.Split(',');
        if (bundleAndVersion.Length != 2) {
            // There should be two arguments, module name and version
            return false;
        }
        return SVAssetManager.IsAssetBundleLoaded(bundleAndVersion[0].Trim(), bundleAndVersion[1].Trim());
    }
#endregion

#region Task/Reward Functions
    // Called after leaderboards have been set up, or whenever the current leaderboard has changed
    // and will set up our list of tasks specific to the chosen leaderboards for our tier
    void SetupCurrentTasks() {
        if (CurrentLeaderboard != null) {
            ProtoLeaderboard leaderboardData = GetLeaderboardData(CurrentLeaderboard.LeaderboardName);
            if (leaderboardData != null && leaderboardData.leaderboardTasks != null) {
                _currentTaskList = new List<ProtoLeaderboardTask>(leaderboardData.leaderboardTasks.Length);
                for (int i = 0; i < leaderboardData.leaderboardTasks.Length; i++) {
                    _currentTaskList.Add(leaderboardData.leaderboardTasks[i]);
                }
            }
        }
    }

    // Called after leaderboards have been set up, or whenever the current leaderboard has changed
    // and will set up our list of rewards specific to the chosen leaderboards for our tier
    void SetupCurrentRewards() {
        // A season with no rewards for our tier has none, whatever the season before had.
        _currentRewardList = null;
        if (CurrentLeaderboard != null) {
            ProtoLeaderboard leaderboardData = GetLeaderboardData(CurrentLeaderboard.LeaderboardName);
            if (leaderboardData != null && leaderboardData.leaderboardRewards != null) {
                for (int i = 0; i < leaderboardData.leaderboardRewards.Length; i++) {
                    // Reward tiers are keyed by the experiment part only. For example, tier "3-4"
                    // matches rewards for "3". The cheater tier has no "-" and is compared whole.
                    // If several entries match, the last one wins.
                    string tier = CurrentLeaderboard.Tier;
                    if (tier.Contains("-")) {
                        int index = tier.IndexOf("-");
                        if (index < tier.Length && index > 0) {
                            tier = tier.Substring(0, index);
                        }
                    }
                    if (leaderboardData.leaderboardRewards[i].leaderboardTier == tier) {
                        _currentRewardList = new List<ProtoLeaderboardTierReward>(5);
                        for (int j = 0; j < leaderboardData.leaderboardRewards[i].leaderboardTierRewards.Length; j++) {
                            _currentRewardList.Add(leaderboardData.leaderboardRewards[i].leaderboardTierRewards[j]);
                        }
                    }
                }
            }
        }
    }

    // Get the Ranks for the current leaderboard
    public List<long> GetCurrentLeaderboardRewardRanks() {
        List<long> ranks = new List<long>(10);

        if (CurrentRewardList == null) {
            // No rewards, returning an empty ranks list
            return ranks;
        }

        float rank = 0.0f;
        for (int i = 0; i < CurrentRewardList.Count; i++) {
            float nextRank = rank;
            float newRank = CurrentRewardList[i].leaderboardRankPercentile + rank;

            long nextRankInt = (long)(nextRank * LeaderboardSize) + 1;
            long newRankInt = (long)(newRank * LeaderboardSize);

            // Sometimes the Vertica API returns 0.0 rankPercentile.. adding this check to ensure minimum rank is 1
            if (i > 0 && ranks[(i * 2) - 1] >= nextRankInt) {
                // To prevent overlaps with previous tier
                nextRankInt = ranks[(i * 2) - 1] + 1;
            }

            if (newRankInt > LeaderboardSize) {
                newRankInt = LeaderboardSize;
            }
            if (nextRankInt > LeaderboardSize) {
                nextRankInt = -1;
                newRankInt = -1;
            }

            // Ending rank should be >= starting rank
            if (newRankInt < nextRankInt) {
                newRankInt = nextRankInt;
            }

            ranks.Add(nextRankInt);
            ranks.Add(newRankInt);
            rank = newRank;
        }
        return ranks;
    }

    // Called to Get the playerRank
    public int GetAppropriateRewardTier() {
        int i = 0;

        // No rewards, returning an invalid rankTierIndex
        if (CurrentRewardList == null) {
            return -1;
        }

        List<long> ranks = GetCurrentLeaderboardRewardRanks();
        long currentRank = CurrentRank + 1;

        // Get the ranks and percentile of the next rewards
        for (; i < CurrentRewardList.Count; i++) {
            if (ranks.Count > (i * 2) + 1 && ranks[i * 2] != -1 && currentRank >= ranks[i * 2] && currentRank <= ranks[(i * 2) + 1]) {
                // We found the tier we should be in
                break;
            }
        }

        // We return i, since this is the index of the rank tier we are in from our current rank
        return i;
    }

    // Returns the appropriate reward for given rank
    public Dictionary<string, int> GetAppropriateRewardDoobers() {
        int appropriateRewardTierIndex = GetAppropriateRewardTier();

        // No rewards, returning an invalid doobers list        
        if (appropriateRewardTierIndex < 0) {
            return null;
        }

        Dictionary<string, int> doobers = null;
        if (CurrentRewardList != null && appropriateRewardTierIndex < CurrentRewardList.Count) {
            // PeekDoobers is used here, so the loot table is read and not rolled and consumed
            // through this manager.
            doobers = SVSingletonBehaviour<LootTableManager>.Instance.PeekDoobers(CurrentRewardList[appropriateRewardTierIndex].leaderboardRewardLoot, null);
        }
        return doobers;
    }

    public void SetCollectedItemCountFlag(string leaderboardName, string item, int value) {
        // Flags are namespaced per leaderboard, so the same item counts separately in each season.
        string flagName = leaderboardName + "_" + item;
        GameInventoryManager.Instance.SetFlag(flagName, value);
        SVGameManager.SaveGameProgress();
    }

    public void IncrementCollectedItemCountFlag(string leaderboardName, string item, int value = 1) {
        string flagName = leaderboardName + "_" + item;
        SetCollectedItemCountFlag(leaderboardName, item, GameInventoryManager.Instance.GetFlag(flagName) + value);
    }

    public int GetCollectedItemCountFlag(string leaderboardName, string item) {
        string flagName = leaderboardName + "_" + item;
        return GameInventoryManager.Instance.GetFlag(flagName);
    }

    public TaskTypes GetTaskTypeEnum(string taskString) {
        // Task type names are case-sensitive and must match a TaskTypes member exactly; anything
        // else is None and never scores.
        if (!Enum.IsDefined(typeof(TaskTypes), taskString)) {
            return TaskTypes.None;
        }
        return (TaskTypes) Enum.Parse(typeof(TaskTypes), taskString);
    }

#endregion

#region Utility Functions
    public void SavePrevGlobalBoard() {
        if (_currentGlobalBoard == null) {
            return;
        }
        _prevGlobalBoard = new SODictionary<long>();
        for (int i = 0; i < _currentGlobalBoard.Count; i++) {
            _prevGlobalBoard[_currentGlobalBoard[i].PlayerId] = _currentGlobalBoard[i].Rank;
        }
        SVGameManager.SaveGameProgress();
    }

    // Handles resource changed detection and feeds it into the leaderboard manager
    private void ResourceChangedCallback(string inventoryName, string itemName, int amount, int delta) {
        // Scores only while Active, and only positive currency deltas count. Each Collect task
        // adds its IParam times the delta. For example, an IParam of 3 and a pickup of 10 adds 30.
        if (_currentState != State.Active || inventoryName != GameInventoryManager.Currency || _currentTaskList == null) {
            return;
        }
        for (int i = 0; i < _currentTaskList.Count; i++) {
            ProtoLeaderboardTask entry = _currentTaskList[i];
            if (GetTaskTypeEnum(entry.leaderboardTaskType) == TaskTypes.Collect && entry.leaderboardSParam == itemName && delta > 0) {
                _currentScore += entry.leaderboardIParam * delta;
                SetScore(_currentScore, null);
                SVGameManager.SaveGameProgress();
            }
        }
        SVGameManager.SaveGameProgress();
    }

    public static ProtoLeaderboard GetLeaderboardData(string id) {
        // Accepts either a full key or a plain proto id, because an id without the separator is
        // looked up unchanged.
        if (id.Contains(_kLeaderboardSeparator)) {
            int index = id.LastIndexOf(_kLeaderboardSeparator + _kLeaderboardSeparator.Length);
            if (index < id.Length)
                id = id.Substring(id.LastIndexOf(_kLeaderboardSeparator) + _kLeaderboardSeparator.Length);
        }
        ProtoLeaderboard protoLeaderboard = SVProtoDatabase.GetDataByTypeAndId<ProtoLeaderboard>(id);
        return protoLeaderboard;
    }
#endregion

#region Challenges Support

    [ProtoExpressionMethodTableSetup]
    private static void ProtoExpressionInit() {
        // Leaderboard functions
        ProtoExpression.RegisterFunction("IsLeaderboardActive", "'leaderboardName'",
                new ProtoExpressionFunction(IsLeaderboardActive));
    }

    static public System.Object IsLeaderboardActive(System.Object[] args) {
        ProtoExpression.CheckArgCount("IsLeaderboardActive", args, "leaderboardName");
        return SVSingletonBehaviour<LeaderboardManager>.Instance.IsLeaderboardActive((string)args[0]);
    }

    // Check if id is the current leaderboard
    public bool IsLeaderboardActive(string id) {
        // True only for the running season while Active, so ended or reward-pending seasons read
        // as inactive to proto expressions.
        if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(LeaderboardID)) {
            return false;
        }
        if (CurrentState == State.Active && LeaderboardID == id) {
            return true;
        }
        return false;
    }

#endregion
}
