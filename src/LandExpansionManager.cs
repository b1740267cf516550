using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The pieces of land the player can add (ProtoLandExpansion, a square of tilesPerExpansion tiles
/// of tileSize at its place in the grid): which the player has added, and which the gloom has
/// left. What the player has added and degloomed is kept in the inventory's flags.
/// </summary>
public class LandExpansionManager : SVSingletonBehaviour<LandExpansionManager>
{
	private static float ExpansionSize
	{
		get { return (float)SVProtoDatabase.GetSetting("tileSize") * (int)SVProtoDatabase.GetSetting("tilesPerExpansion"); }
	}

	/// <summary>
	/// The pieces of land under the tiles from position, sizeX by sizeZ.
	/// </summary>
	public IEnumerable<string> CoveredLandExpansions(Vector3 position, int sizeX, int sizeZ)
	{
		float tile = (float)SVProtoDatabase.GetSetting("tileSize");
		float size = ExpansionSize;
		return SVProtoDatabase.GetSODictionaryByType<ProtoLandExpansion>().Values
			.Where(le => position.x < (le.x + 1) * size && position.x + sizeX * tile > le.x * size
				&& position.z < (le.y + 1) * size && position.z + sizeZ * tile > le.y * size)
			.Select(le => le.id).ToList();
	}

	public bool IsPurchased(string landExpansionId)
	{
		return GameInventoryManager.Instance.GetFlag(landExpansionId + "_expanded") > 0;
	}

	public bool IsGloomed(string landExpansionId)
	{
		return GameInventoryManager.Instance.GetFlag(landExpansionId + "_degloomed") == 0;
	}

	/// <summary>
	/// Adds the piece of land to the player's.
	/// </summary>
	public void Expand(string landExpansionId)
	{
		GameInventoryManager.Instance.SetFlag(landExpansionId + "_expanded", 1);
		SVGameManager.SaveGameProgress();
	}

	/// <summary>
	/// Clears the gloom from the pieces of land, and tells the game (LandExpansionDegloom).
	/// </summary>
	public void Degloom(HashSet<string> landExpansionIds)
	{
		foreach (string id in landExpansionIds)
		{
			GameInventoryManager.Instance.SetFlag(id + "_degloomed", 1);
		}
		SVGameManager.SaveGameProgress();
		SVGameNotifications.RaiseLandExpansionDegloom(landExpansionIds);
	}
}
