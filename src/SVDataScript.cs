using System.Globalization;
using UnityEngine;

/// <summary>
/// Ties an entity of the land to its record in the data; SVEntitiesManager knows it by the record.
/// The entity loads on the board at its start, where the save gives back its state.
/// </summary>
public class SVDataScript : MonoBehaviour
{
	public string ProtoInstanceName;

	/// <summary>
	/// Whether the entity has loaded on the board.
	/// </summary>
	public bool Loaded { get; private set; }

	/// <summary>
	/// What the save knows the entity by: its record and its place.
	/// </summary>
	public string EntityKey
	{
		get
		{
			Vector3 place = transform.position;
			return string.Format(CultureInfo.InvariantCulture, "{0}@{1},{2},{3}", ProtoInstanceName, place.x, place.y, place.z);
		}
	}

	private void Start()
	{
		SVEntitiesManager.Instance.Register(ProtoInstanceName, gameObject);
		Loaded = true;
		SVGameManager.Instance.RestoreEntity(gameObject);
		SVEngineNotifications.RaiseEntityDidLoad(gameObject);
	}

	private void OnDestroy()
	{
		SVEntitiesManager.Instance.Unregister(ProtoInstanceName, gameObject);
	}
}
