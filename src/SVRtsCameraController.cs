using UnityEngine;

/// <summary>
/// The camera over the game board: where it looks, and how far from the board it is.
/// </summary>
public class SVRtsCameraController : MonoBehaviour
{
	public const float MaxDistance = 1000f;

	public Vector3 FocusPoint { get; private set; }

	public float Distance { get; private set; }

	/// <summary>
	/// The distance that a share of the camera's range is.
	/// </summary>
	public static float GetNonNormalizedDistance(float normalized)
	{
		return normalized * MaxDistance;
	}

	/// <summary>
	/// Moves the board's camera onto the entity named, at a distance, over seconds.
	/// </summary>
	public static void FocusAtEntity(string entityName, float distance, float seconds)
	{
		GameObject entity = GameObject.Find(entityName);
		SVRtsCameraController camera = Camera.main == null ? null : Camera.main.GetComponent<SVRtsCameraController>();
		if (entity != null && camera != null)
		{
			camera.FocusAtLocation(entity.transform.position);
			camera.Distance = distance;
		}
	}

	public void FocusAtLocation(Vector3 position)
	{
		FocusPoint = position;
	}
}
