using UnityEngine;

/// <summary>
/// Places an entity on the player's land: SelectedEntity is the one being placed, and
/// PlacementDone ends its placement, raising SVEngineNotifications.PlacementDone with whether it
/// was placed.
/// </summary>
public class EntityPlacementController : SVSingletonBehaviour<EntityPlacementController>
{
	public GameObject SelectedEntity { get; set; }

	public bool IsEntitySelected()
	{
		return SelectedEntity != null;
	}

	public void PlacementDone(bool result)
	{
		GameObject entity = SelectedEntity;
		SelectedEntity = null;
		if (entity != null)
		{
			SVEngineNotifications.RaisePlacementDone(entity, result);
		}
	}
}
