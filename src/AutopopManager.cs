using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Pops up a screen by itself once the game has loaded: of the autopop records, highest priority
/// first, the first whose conditions hold for the player (the experiment's variant among its
/// variants, the player's level within its range, its cooldown passed since it last showed, fewer
/// views than its most, its requirements, online where it asks) opens through the dialog queue
/// with its record and show parameters. A screen whose Show says no is closed and not counted.
/// The views of each record and when it last showed are kept in the save; a maxLevel or maxViews
/// of 0 sets no limit.
/// </summary>
public class AutopopManager : SVSingletonBehaviour<AutopopManager>, IUserBlobCallbacks2
{
	private SODictionary<int> _views = new SODictionary<int>();
	private SODictionary<long> _lastShown = new SODictionary<long>();

	private void Awake()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
		SVEngineNotifications.GameDidLoad += OnGameDidLoad;
	}

	private void OnDestroy()
	{
		SVEngineNotifications.GameDidLoad -= OnGameDidLoad;
	}

	private void OnGameDidLoad()
	{
		ProtoAutopop record = SVProtoDatabase.GetSODictionaryByType<ProtoAutopop>().Values
			.OrderByDescending(autopop => autopop.priority)
			.FirstOrDefault(CanShow);
		if (record != null)
		{
			SVSingletonBehaviour<DialogManager>.Instance.QueueDialogByName(record.prefabName, dialog => Show(record, dialog));
		}
	}

	private bool CanShow(ProtoAutopop record)
	{
		int level = SVSingletonBehaviour<SVLevelManager>.Instance.Level;
		int views = _views.GetOrDefault(record.id, 0);
		return (string.IsNullOrEmpty(record.experimentName) || record.variants == null || record.variants.Length == 0
				|| record.variants.Contains(ExperimentManager.GetExperimentVariant(record.experimentName)))
			&& level >= record.minLevel && (record.maxLevel <= 0 || level <= record.maxLevel)
			&& SVTime.CurrentUnix() - _lastShown.GetOrDefault(record.id, 0L) >= record.cooldownSeconds
			&& (record.maxViews <= 0 || views < record.maxViews)
			&& record.customRequirements.EvaluateOrDefault(true)
			&& (!record.isOnlineOnly || SVNetStatus.IsOnline());
	}

	private void Show(ProtoAutopop record, SVDialog dialog)
	{
		IAutopoppable screen = dialog == null ? null : dialog.gameObject.GetComponent(typeof(IAutopoppable)) as IAutopoppable;
		if (screen == null)
		{
			return;
		}
		screen.AutopopData = record;
		if (!screen.Show(record.showParams))
		{
			if (SVUIManager.Instance.GetOpenDialogs().Contains(dialog))
			{
				SVUIManager.Instance.CloseDialog(dialog.gameObject, false);
			}
			return;
		}
		_views[record.id] = _views.GetOrDefault(record.id, 0) + 1;
		_lastShown[record.id] = SVTime.CurrentUnix();
		SVGameManager.SaveGameProgress();
	}

	public Dictionary<string, object> GetBlobDataToSave()
	{
		return new Dictionary<string, object>
		{
			{ "views", _views.ToDictionary(view => view.Key, view => (object)view.Value) },
			{ "last_shown", _lastShown.ToDictionary(shown => shown.Key, shown => (object)shown.Value) },
		};
	}

	public void RestoreFromBlobData(Dictionary<string, object> data)
	{
		_views = new SODictionary<int>();
		foreach (KeyValuePair<string, object> view in data.GetDictionary("views") ?? new Dictionary<string, object>())
		{
			_views[view.Key] = System.Convert.ToInt32(view.Value);
		}
		_lastShown = new SODictionary<long>();
		foreach (KeyValuePair<string, object> shown in data.GetDictionary("last_shown") ?? new Dictionary<string, object>())
		{
			_lastShown[shown.Key] = System.Convert.ToInt64(shown.Value);
		}
	}
}
