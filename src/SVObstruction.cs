using UnityEngine;

/// <summary>
/// The tiles an entity of the land takes up, from its position: sizeX by sizeZ.
/// </summary>
public class SVObstruction : MonoBehaviour
{
	public int sizeX = 1;
	public int sizeZ = 1;
}
