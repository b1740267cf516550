using UnityEngine;

/// <summary>
/// Ties an entity of the land to its record in the data; SVEntitiesManager knows it by the record.
/// </summary>
public class SVDataScript : MonoBehaviour
{
	public string ProtoInstanceName;

	private void Start()
	{
		SVEntitiesManager.Instance.Register(ProtoInstanceName, gameObject);
	}

	private void OnDestroy()
	{
		SVEntitiesManager.Instance.Unregister(ProtoInstanceName, gameObject);
	}
}
