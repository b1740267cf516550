/*
 * Attaches the game's manager components to this GameObject during Awake and registers two startup
 * initializers with SVStartupManager. Each registration passes a type as the third argument. Once
 * experiments finish loading, and again on every runtime-config change, it applies
 * experiment-driven settings: an optional holiday timestamp override, the network
 * performance-reporting variant and the hostname variant. Start then attaches the art-swap
 * component to the game manager. OnDestroy removes both static event subscriptions so neither
 * event calls back into a destroyed component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Wellezo.Zdk;
using Wellezo.Zdk.PerfLog;

internal class CastleMobileStartup : MonoBehaviour
{
#region MonoBehaviours

    /// <summary>
    /// Holds the last TimestampOverride string that was applied. A value equal to this one is
    /// skipped, because reapplying it later would recompute the delta against a newer clock and
    /// pull simulated time back to the same instant.
    /// </summary>
    private string _zrtTimestampOverride;
    
    private void Awake()
    {
        gameObject.AddComponent<GameZDKManager>();
        gameObject.AddComponent<SVZDKInitializer>();
        gameObject.AddComponent<SVZRuntime>();
        gameObject.AddComponent<SVTimeSlicer>();
        SVWellezoAuthInitializer wellezoAuthInitializer = gameObject.AddComponent<SVWellezoAuthInitializer>();
        // The initializer is taken from the component just added. This registration runs before
        // StatManager's component is added further down in Awake.
        SVStartupManager.AddInitializer(typeof(SVWellezoAuthInitializer), wellezoAuthInitializer.StartupInitializer, typeof(StatManager));

        gameObject.AddComponent<SocialManager>();
        gameObject.AddComponent<MobileStorageManager>();
        gameObject.AddComponent<SVZoomClient>();
        gameObject.AddComponent<SVConversationManager>();
        gameObject.AddComponent<CheatManager>();
        gameObject.AddComponent<AllianceManager>();
        gameObject.AddComponent<AllianceChatManager>();
        gameObject.AddComponent<AllianceKnightsManager>();
        gameObject.AddComponent<AllianceInviteManager>();
        gameObject.AddComponent<ExperimentManager>();
        // SVGameManager comes from the singleton Instance rather than from AddComponent here. It
        // is registered right after ExperimentManager's component is added.
        SVGameManager gameManager = SVSingletonBehaviour<SVGameManager>.Instance;
        SVStartupManager.AddInitializer(typeof(SVGameManager), gameManager.StartupInitializer, typeof(ExperimentManager));

        gameObject.AddComponent<GameProtoDatabase>();
        gameObject.AddComponent<CraftingManager>();
        gameObject.AddComponent<ItemManager>();
        gameObject.AddComponent<SVPlayer>();
        gameObject.AddComponent<SocialDailyBonusManager>();
        gameObject.AddComponent<HeroManager>();
        gameObject.AddComponent<SVQuestManager>();
        gameObject.AddComponent<SVSpecialEventManager>();
        gameObject.AddComponent<GameToEngineShim>();
        gameObject.AddComponent<SVQuestHooks>();
        gameObject.AddComponent<QuestHooks>();
        gameObject.AddComponent<ZLocManager>();
        gameObject.AddComponent<NotificationManager>();
        gameObject.AddComponent<LapserManager>();
        gameObject.AddComponent<ReactivationNotificationManager>();
        gameObject.AddComponent<VaultManager>();
        gameObject.AddComponent<SVActionManager>();
        gameObject.AddComponent<GameExpression>();
        gameObject.AddComponent<SVAlertManager>();
        gameObject.AddComponent<StatManager>();
        gameObject.AddComponent<SVAssetManager>();
        gameObject.AddComponent<LootTableManager>();
        gameObject.AddComponent<PlayerManager>();
        gameObject.AddComponent<DialogManager>();
        gameObject.AddComponent<GameEventManager>();
        gameObject.AddComponent<HolidayManager>();
        gameObject.AddComponent<PromotionManager>();
        gameObject.AddComponent<MysteryTaskManager>();
        gameObject.AddComponent<CollectionEventManager>();
        gameObject.AddComponent<Spring2014Manager>();
        gameObject.AddComponent<MotdManager>();
        gameObject.AddComponent<FTUEManager>();
        gameObject.AddComponent<GameHardwareManager>();
        gameObject.AddComponent<HUDTweenManager>();
        gameObject.AddComponent<DooberInventorySync>();
        gameObject.AddComponent<CurrencyTransactionsBlobManager>();
        gameObject.AddComponent<SVAchievementManager>();
        gameObject.AddComponent<FacebookStoryManager>();
        gameObject.AddComponent<FacebookEventManager>();
        gameObject.AddComponent<FacebookRequestManager>();
        gameObject.AddComponent<GameMECOCoroutineManager>();
        gameObject.AddComponent<XPromoHooks>();
        gameObject.AddComponent<RuntimeManager>();
        gameObject.AddComponent<PlayerPurchaseTracker>();
        gameObject.AddComponent<SpeedSpellManager>();
        gameObject.AddComponent<SessionManager>();
        gameObject.AddComponent<AutopopManager>();
        gameObject.AddComponent<SVLogConfig>();
        gameObject.AddComponent<A2UManager>();
        gameObject.AddComponent<SaleManager>();
        gameObject.AddComponent<HallOfHeroesManager>();
        gameObject.AddComponent<BoostManager>();
        gameObject.AddComponent<GiftInboxManager>();
        gameObject.AddComponent<TermsOfServiceManager>();
        gameObject.AddComponent<CSGrantManager>();
        gameObject.AddComponent<MercenaryManager>();
        gameObject.AddComponent<AboutDialogManager>();

        gameObject.AddComponent<FlyOffTextManager>();
        gameObject.AddComponent<LeaderboardManager>();
        gameObject.AddComponent<MultiTendManager>();
        gameObject.AddComponent<MerchantBonusManager>();
        gameObject.AddComponent<InstallPlatformManager>();

        Debug.Log("About to add Crittercism Startup Component");
        //for crittercism to track a crash
        gameObject.AddComponent<CrittercismStartupComponent>();

        gameObject.AddComponent<IAPTransactionsManager>();

        gameObject.AddComponent<WatchToEarnManager>();
        gameObject.AddComponent<AdaptiveTuningManager>();

        gameObject.AddComponent<DayNightManager>();

        // Starting empty means the first nonzero override that parses is always treated as new.
        _zrtTimestampOverride = string.Empty;
        // The subscriptions come after every component is added. OnDestroy must remove each one,
        // or the static events keep references to this component.
        ExperimentManager.ExperimentsInitialized += PostExperimentsLoadedStartupHandler;
        SVZRuntime.OnZRuntimeChanged += OnZRuntimeChanged;
    }

    private void OnDestroy()
    {
        ExperimentManager.ExperimentsInitialized -= PostExperimentsLoadedStartupHandler;
        SVZRuntime.OnZRuntimeChanged -= OnZRuntimeChanged;
    }

    private void Start()
    {
        // Start runs after this object's Awake, so the game manager instance already exists when
        // the art-swap component is attached.
        SVGameManager gameManager = SVSingletonBehaviour<SVGameManager>.Instance;
        gameManager.ArtSwap = gameObject.AddComponent<GameArtSwap>();
    }

    /// <summary>
    /// Both dictionaries are ignored, so any runtime change reruns the whole handler, including the
    /// two experiment variant updates.
    /// </summary>
    private void OnZRuntimeChanged(Dictionary<string, object> newData, Dictionary<string, object> oldData)
    {
        PostExperimentsLoadedStartupHandler();
    }

    private void PostExperimentsLoadedStartupHandler()
    {
        // Only variant 2 enables the override. With any other variant the block is skipped, and an
        // override delta set earlier stays as it was.
        if(ExperimentManager.GetExperimentVariant( "castlem_override_holiday_timestamps" ) == 2)
        {
            // The default of "0" makes a missing key fail the nonzero check below.
            string ts = WellezoUtil.GetOrDefault(SVZRuntime.Values, "TimestampOverride", "0");
            long timestamp;
            // For example, with ts "5000" and a current Unix time of 4000, the delta becomes 1000,
            // so SVTime reports times 1000 seconds ahead. A later event carrying the same "5000"
            // is skipped by the inequality check.
            if(ts != _zrtTimestampOverride && long.TryParse( ts, out timestamp ) && timestamp != 0)
            {
                // A missing, "0", non-numeric or out-of-range value leaves the delta and
                // _zrtTimestampOverride unchanged.
                SVTime.OverrideTimestampDelta =  timestamp - SVTime.CurrentUnix();
                _zrtTimestampOverride = ts;
            }
        }

        // This update and the hostname variant below run on every call, whatever the holiday
        // variant is. They pick up changed experiment values each time experiments load or the
        // runtime config changes.
        PerformanceLogger.getInstance().updateExperimentVariant( ExperimentManager.GetExperimentVariant( "castlem_network_perf_reporting" ) );
        WellezoConstants.PbrHostnameVariant = ExperimentManager.GetExperimentVariant( "castlem_pbr_hostname" );
    }

#endregion
}
