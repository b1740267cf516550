using UnityEngine;

/// <summary>
/// Places an entity on the player's land: SelectedEntity is the one being placed (a change of it
/// raises SVEngineNotifications.EntitySelect), and PlacementDone ends its placement, raising
/// SVEngineNotifications.PlacementDone with whether it was placed. SlamAnimationObject is the
/// object that plays the placement's landing.
/// </summary>
public class EntityPlacementController : SVSingletonBehaviour<EntityPlacementController>
{
	private GameObject _selectedEntity;

	public GameObject SelectedEntity
	{
		get { return _selectedEntity; }
		set
		{
			GameObject old = _selectedEntity;
			_selectedEntity = value;
			if (old != value && value != null)
			{
				SVEngineNotifications.RaiseEntitySelect(old, value);
			}
		}
	}

	public GameObject SlamAnimationObject { get; set; }

	public bool IsEntitySelected()
	{
		return SelectedEntity != null;
	}

	public void PlacementDone(bool result)
	{
		GameObject entity = SelectedEntity;
		_selectedEntity = null;
		if (entity != null)
		{
			SVEngineNotifications.RaisePlacementDone(entity, result);
		}
	}
}
