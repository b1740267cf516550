using System.Linq;
using UnityEngine;

public delegate void LevelUpHandler(SVLevelManager levelManager, ProtoLevel protoLevel);

/// <summary>
/// The player's level: the highest level of the data whose experience the player has (the xp
/// currency), 1 without one. Once the game has loaded, LevelUp is raised each time it rises.
/// </summary>
public class SVLevelManager : SVSingletonBehaviour<SVLevelManager>
{
	public const string ExperienceCurrency = "xp";

	public static event LevelUpHandler LevelUp;

	private int _knownLevel;

	public int Level
	{
		get
		{
			ProtoLevel reached = Reached();
			return reached == null ? 1 : reached.level;
		}
	}

	private ProtoLevel Reached()
	{
		int xp = GameInventoryManager.Instance.GetCount(GameInventoryManager.Currency, ExperienceCurrency);
		return SVProtoDatabase.GetSODictionaryByType<ProtoLevel>(true).Values.Where(l => l.xpRequired <= xp).OrderBy(l => l.level).LastOrDefault();
	}

	private void Update()
	{
		if (!SVEntityChunkManager.AllEntitiesLoaded)
		{
			return;
		}
		if (_knownLevel == 0)
		{
			_knownLevel = Level;
		}
		if (Level <= _knownLevel)
		{
			return;
		}
		_knownLevel = Level;
		if (LevelUp != null)
		{
			LevelUp(this, Reached());
		}
	}
}
