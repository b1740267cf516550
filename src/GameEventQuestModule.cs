/*
 * A quest-based event module whose content is a ';'-separated list of quest ids. Once Start runs
 * it listens to quest notifications, and when one of its quests changes and all of them are done
 * it grants rewards once and raises the shared completion event. It also keeps an alert under
 * "Events" for each of its quests that is ready to be picked up.
 */
using System;
using System.Collections.Generic;
using Discovery;

using ZLogger;
using MaryTunnel;

public class GameEventQuestModule : GameEventModule
{
    List<string> _quests;

    /// <summary>
    /// Ids are trimmed, so "q1; q2" gives q1 and q2; alerts are checked right away, before Start
    /// subscribes to quest events.
    /// </summary>
    public GameEventQuestModule(GameEvent ev, ProtoGameEventQuestModule module) : base(ev, module)
    {
        string[] questsList = module.quests.Split(new char[] { ';' });
        _quests = new List<string>();
        foreach (string questId in questsList)
        {
            _quests.Add(questId.Trim());
        }

        CheckAndUpdateAlerts();
    }

    public List<string> Quests { get { return _quests; } }
    public string ChainBackground { get {return (_moduleData as ProtoGameEventQuestModule).questChainBackgroundImage; } }
    public bool IsRepeatable { get { return (_moduleData as ProtoGameEventQuestModule).repeatableQuests; } }

    public override void Start()
    {
        base.Start();
        SVEngineNotifications.QuestEvent += OnQuestEvent;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        SVEngineNotifications.QuestEvent -= OnQuestEvent;
    }

    public float GetProgress()
    {
        return GetQuestProgress(_moduleData);
    }

    public int GetTotalQuestCount()
    {
        return Quests.Count;
    }

    public int GetCompletedQuestCount()
    {
        int count = 0;
        foreach (string questId in Quests)
        {
            var quest = SVQuestManager.Instance.GetQuest(questId);
            if (quest != null && quest.completionCount > 0)
            {
                count++;
            }
        }
        return count;
    }

	public void CheckAndUpdateAlerts()
	{
		foreach (string quest in _quests)
		{
			var q = SVQuestManager.Instance.GetQuest(quest);
            CheckAndUpdateAlert(q);
        }
	}

    /// <summary>
    /// Adds an alert only for a quest that exists, is NOT_STARTED, was never completed, meets its
    /// own requirements, has no alert yet, and belongs to a module whose requirements are met.
    /// </summary>
    protected void CheckAndUpdateAlert(ProtoQuest quest)
    {
        if (quest != null &&
            quest.runtimeState == ProtoQuestState.NOT_STARTED &&
            quest.completionCount <= 0 &&
            quest.requirements.EvaluateOrDefault(true) &&
            !SVAlertManager.Instance.ExistsForId(quest.id) &&
            this.MeetsRequirements())
        {
            SVAlertManager.AddAlert(quest.id, "Events");
        }
    }

	public void OnQuestEvent(string questId, SVQuestEventType eventType)
	{
		// Ignores quests outside this module; for its own, grants rewards and raises completion
		// when progress is exactly 1.0 and the _rewarded flag, set by GiveRewards, is still clear,
		// then refreshes alerts.
		if (Quests == null || !Quests.Contains(questId))
		{
			return;
		}
		
		// quest event triggered for this event (quest complete, etc)
		if (GetProgress() == 1.0f && !IsRewarded())
		{
			GiveRewards();
			RaiseModuleCompleted(_gameEvent, this);
		}

		CheckAndUpdateAlerts();
	}

    /// <summary>
    /// Averages a score per quest: 1 for a quest completed at least once, 0.95 for one at full
    /// progress but not completed, else its progress fraction. Quests scoring 1, 0.95 and 0.5 give
    /// 2.45 / 3, about 0.82.
    /// </summary>
    public static float GetQuestProgress(ProtoGameEventModule module)
    {
        string[] questsList = (module as ProtoGameEventQuestModule).quests.Split(new char[] { ';' });
        float progress = 0.0f;
        if (questsList != null)
        {
            foreach (string quest in questsList)
            {
                if (SVQuestManager.getQuestCompleteCount(quest.Trim()) >= 1)
                {
                    progress += 1.0f;
                    continue;
                }
                else
                {
                    float questProgress = SVQuestManager.Instance.GetProgress(quest.Trim());
                    if (questProgress == 1.0f)
                    {
                        // quest is complete, dont make progress bar full until the user completes and can move to next
                        progress += 0.95f;
                    }
                    else
                    {
                        progress += questProgress;
                    }
                }
            }
            progress /= questsList.Length;
        }
        return progress;
    }
}
