using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens the game's screens (dialogs) from their prefabs, by name (Resources/Dialogs/name), by
/// prefab or by the type of their component, keeps them stacked in the order they opened, and
/// closes them.
/// </summary>
public class SVUIManager : SVSingletonBehaviour<SVUIManager>
{
	private const string DialogFolder = "Dialogs/";

	private const string HudPrefab = "UI/HUD";

	private readonly List<SVDialog> _openDialogs = new List<SVDialog>();
	private SVHud _currentHud;
	private Camera _hudCamera;

	/// <summary>
	/// The camera of the screens and the HUD.
	/// </summary>
	public Camera HudCamera
	{
		get { return _hudCamera; }
	}

	/// <summary>
	/// The HUD over the game, loaded from its prefab when first asked for.
	/// </summary>
	public SVHud CurrentHud
	{
		get
		{
			if (_currentHud == null)
			{
				GameObject hud = (GameObject)Instantiate(SVAssetManager.Load<GameObject>(HudPrefab));
				hud.transform.parent = transform;
				_currentHud = hud.GetComponent<SVHud>();
			}
			return _currentHud;
		}
	}

	public bool UseDynamicDoobers { get; set; }

	private void Awake()
	{
		GameObject camera = new GameObject("UI Camera");
		camera.transform.parent = transform;
		_hudCamera = camera.AddComponent<Camera>();
		camera.AddComponent<UICamera>();
	}

	public GameObject OpenDialogByName(string dialogName, bool animate = true)
	{
		GameObject prefab = SVAssetManager.Load<GameObject>(DialogFolder + dialogName);
		if (prefab == null)
		{
			Debug.LogError("No dialog prefab " + DialogFolder + dialogName);
			return null;
		}
		return OpenDialog(prefab);
	}

	public GameObject OpenDialog(GameObject prefab)
	{
		// Told before the screen is made, so what the screen itself sets up does not count it as
		// a screen on top of it.
		SVEngineNotifications.RaiseUIOpenDialog(prefab.name);
		GameObject dialog = (GameObject)Instantiate(prefab);
		dialog.transform.parent = transform;
		SVDialog svDialog = dialog.GetComponent<SVDialog>() ?? dialog.AddComponent<SVDialog>();
		_openDialogs.Add(svDialog);
		return dialog;
	}

	public GameObject OpenDialog(SVDialog prefab)
	{
		return OpenDialog(prefab.gameObject);
	}

	/// <summary>
	/// A doober of amount of a resource, at position; the player gets the resource with it.
	/// </summary>
	public GameObject CreateDooberForResource(string resource, int amount, Vector3 position)
	{
		GameObject doober = new GameObject("Doober_" + resource);
		doober.transform.parent = transform;
		doober.transform.position = position;
		doober.AddComponent<SVDoober>();
		SVInventoryManager.Instance.Credit(resource, amount, "doober/" + resource);
		return doober;
	}

	/// <summary>
	/// Sprays count doobers at position that share amount of a resource between them; the delay
	/// is the spray's animation.
	/// </summary>
	public void SprayDoobersForResource(string resource, int amount, int count, Vector3 position, float delay)
	{
		for (int i = 0; i < count; i++)
		{
			CreateDooberForResource(resource, amount / count + (i < amount % count ? 1 : 0), position);
		}
	}

	/// <summary>
	/// The atlas that holds a sprite; the game's art is not here, so there is none.
	/// </summary>
	public UIAtlas GetAtlasForSpriteName(string spriteName)
	{
		return null;
	}

	/// <summary>
	/// Calls the method of that name on each open screen that has it.
	/// </summary>
	public void SendMessageToUIScreens(string methodName, object value = null)
	{
		foreach (SVDialog dialog in GetOpenDialogs())
		{
			dialog.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}
	}

	public T OpenCustomDialog<T>() where T : Component
	{
		GameObject dialog = OpenDialogByName(typeof(T).Name);
		return dialog == null ? null : dialog.GetComponent<T>();
	}

	public void CloseDialog(GameObject dialog, bool animate = true)
	{
		SVDialog svDialog = _openDialogs.Find(d => d != null && d.gameObject == dialog);
		_openDialogs.RemoveAll(d => d == null || d.gameObject == dialog);
		Destroy(dialog);
		SVEngineNotifications.RaiseUICloseDialog(dialog.name);
		if (svDialog != null && svDialog.CloseDelegate != null)
		{
			svDialog.CloseDelegate();
		}
	}

	public bool AnyOpenDialogs()
	{
		_openDialogs.RemoveAll(d => d == null);
		return _openDialogs.Count > 0;
	}

	public IEnumerable<SVDialog> GetOpenDialogs()
	{
		return _openDialogs.FindAll(d => d != null);
	}
}
