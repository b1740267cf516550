using UnityEngine;

/// <summary>
/// A building of the land that is built in stages; Complete once its construction is finished.
/// </summary>
public class MultiStageBuilding : MonoBehaviour
{
	public bool Complete { get; private set; }

	public void FinishConstruction()
	{
		Complete = true;
	}
}
