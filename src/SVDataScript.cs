using UnityEngine;

/// <summary>
/// Ties an entity of the land to its record in the data.
/// </summary>
public class SVDataScript : MonoBehaviour
{
	public string ProtoInstanceName;
}
