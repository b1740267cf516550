using UnityEngine;

/// <summary>
/// The stages of an entity of the land (its ObjectStage components, in their order), played one
/// after another and then again from the first. Where the entity stands (its stage and when it
/// began) is kept in the inventory's flags, by the entity's record and place.
/// </summary>
public class StagesManager : MonoBehaviour
{
	private ObjectStage[] _stages;
	private int _index;

	public ObjectStage currentStage
	{
		get { return _stages == null || _stages.Length == 0 ? null : _stages[_index]; }
	}

	private string FlagName(string name)
	{
		SVDataScript data = GetComponent<SVDataScript>();
		return (data == null ? gameObject.name : data.EntityKey) + "_" + name;
	}

	private void Start()
	{
		_stages = GetComponents<ObjectStage>();
		if (_stages.Length == 0)
		{
			return;
		}
		int savedStart = GameInventoryManager.Instance.GetFlag(FlagName("stage_start"));
		_index = Mathf.Clamp(GameInventoryManager.Instance.GetFlag(FlagName("stage")), 0, _stages.Length - 1);
		Begin(savedStart > 0 ? savedStart : SVTime.CurrentUnix());
	}

	/// <summary>
	/// The current stage is done: the next one begins.
	/// </summary>
	public void NextStage()
	{
		_index = (_index + 1) % _stages.Length;
		Begin(SVTime.CurrentUnix());
		SVGameManager.SaveGameProgress();
	}

	private void Begin(long startTime)
	{
		GameInventoryManager.Instance.SetFlag(FlagName("stage"), _index);
		GameInventoryManager.Instance.SetFlag(FlagName("stage_start"), (int)startTime);
		currentStage.Begin(startTime);
	}
}
