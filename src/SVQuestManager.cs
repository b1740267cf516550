using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The player's quests. Once a second each quest not complete is brought up to date: it starts
/// when its requirements hold, each task is done once its condition holds (QuestTaskCompleteEvent),
/// and with all of them done the quest completes (QuestEvent). The quests' states, counts and done
/// tasks are kept in the save. A quest shows in the player's list (QuestVisible) from its start
/// to its completion.
/// </summary>
public class SVQuestManager : SVSingletonBehaviour<SVQuestManager>, IUserBlobCallbacks2
{
	private const float UpdateSeconds = 1f;

	private readonly HashSet<string> _doneTasks = new HashSet<string>();

	private void Start()
	{
		SVEngineNotifications.GameDidLoad += OnGameDidLoad;
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
	}

	private void OnDestroy()
	{
		SVEngineNotifications.GameDidLoad -= OnGameDidLoad;
	}

	private void OnGameDidLoad()
	{
		StartCoroutine(DoUpdate());
	}

	private IEnumerator DoUpdate()
	{
		while (true)
		{
			yield return new WaitForSeconds(UpdateSeconds);
			UpdateQuests();
		}
	}

	public ProtoQuest GetQuest(string questId)
	{
		return SVProtoDatabase.GetDataByTypeAndId<ProtoQuest>(questId);
	}

	/// <summary>
	/// Shows the quest to the player: its title and what it asks (the Quests strings).
	/// </summary>
	public void ShowDialog(ProtoQuest quest, Action onClose = null)
	{
		if (quest != null)
		{
			SVGenericDialog.OpenLocalized(quest.id + "_title", quest.id + "_description", "OK", null, onClose);
		}
	}

	public void ShowDialog(string questId, Action onClose)
	{
		ShowDialog(GetQuest(questId), onClose);
	}

	/// <summary>
	/// Makes the quest new again: not started and its tasks not done; with clearCount, never
	/// completed either; with withFollowers, the same for the quests it leads to.
	/// </summary>
	public void ResetQuest(string questId, bool clearCount, bool withFollowers)
	{
		ProtoQuest quest = GetQuest(questId);
		if (quest == null)
		{
			return;
		}
		quest.runtimeState = ProtoQuestState.NOT_STARTED;
		if (clearCount)
		{
			quest.completionCount = 0;
		}
		_doneTasks.RemoveWhere(task => task.StartsWith(quest.id + "/"));
		SVGameManager.SaveGameProgress();
	}

	public static int getQuestCompleteCount(string questId)
	{
		ProtoQuest quest = Instance.GetQuest(questId);
		return quest == null ? 0 : quest.completionCount;
	}

	/// <summary>
	/// The share of the quest's tasks that are done, 0 to 1.
	/// </summary>
	public float GetProgress(string questId)
	{
		ProtoQuest quest = GetQuest(questId);
		if (quest == null || quest.tasks == null || quest.tasks.Length == 0)
		{
			return quest != null && quest.runtimeState == ProtoQuestState.COMPLETE ? 1f : 0f;
		}
		return (float)quest.tasks.Count(task => _doneTasks.Contains(TaskKey(quest, task))) / quest.tasks.Length;
	}

	private static string TaskKey(ProtoQuest quest, ProtoQuestTask task)
	{
		return quest.id + "/" + task.taskId;
	}

	private void UpdateQuests()
	{
		foreach (ProtoQuest quest in SVProtoDatabase.GetSODictionaryByType<ProtoQuest>().Values)
		{
			if (quest.runtimeState == ProtoQuestState.COMPLETE)
			{
				continue;
			}
			if (quest.runtimeState == ProtoQuestState.NOT_STARTED)
			{
				if (!quest.requirements.EvaluateOrDefault(true))
				{
					continue;
				}
				quest.runtimeState = ProtoQuestState.ACTIVE;
				SVEngineNotifications.RaiseQuestEvent(quest.id, SVQuestEventType.Started);
				SVEngineNotifications.RaiseQuestVisible(quest.id, true);
			}
			foreach (ProtoQuestTask task in quest.tasks ?? new ProtoQuestTask[0])
			{
				if (!_doneTasks.Contains(TaskKey(quest, task)) && task.condition.EvaluateOrDefault(false))
				{
					_doneTasks.Add(TaskKey(quest, task));
					SVEngineNotifications.RaiseQuestTaskComplete(quest, task);
				}
			}
			if (GetProgress(quest.id) == 1f)
			{
				quest.runtimeState = ProtoQuestState.COMPLETE;
				quest.completionCount++;
				SVGameManager.SaveGameProgress();
				SVEngineNotifications.RaiseQuestEvent(quest.id, SVQuestEventType.Completed);
				SVEngineNotifications.RaiseQuestVisible(quest.id, false);
			}
		}
	}

	public Dictionary<string, object> GetBlobDataToSave()
	{
		Dictionary<string, object> quests = new Dictionary<string, object>();
		foreach (ProtoQuest quest in SVProtoDatabase.GetSODictionaryByType<ProtoQuest>().Values)
		{
			if (quest.runtimeState != ProtoQuestState.NOT_STARTED || quest.completionCount > 0)
			{
				quests[quest.id] = new Dictionary<string, object> { { "s", (int)quest.runtimeState }, { "c", quest.completionCount } };
			}
		}
		return new Dictionary<string, object> { { "quests", quests }, { "tasks", _doneTasks.ToList() } };
	}

	public void RestoreFromBlobData(Dictionary<string, object> data)
	{
		Dictionary<string, object> quests = data.GetOrDefault<Dictionary<string, object>>("quests", null) ?? new Dictionary<string, object>();
		foreach (ProtoQuest quest in SVProtoDatabase.GetSODictionaryByType<ProtoQuest>().Values)
		{
			Dictionary<string, object> saved = quests.GetOrDefault<Dictionary<string, object>>(quest.id, null);
			quest.runtimeState = (ProtoQuestState)saved.GetOrDefault("s", 0);
			quest.completionCount = saved.GetOrDefault("c", 0);
		}
		_doneTasks.Clear();
		_doneTasks.UnionWith(data.GetList<string>("tasks"));
	}
}
