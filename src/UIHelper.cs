using UnityEngine;

/// <summary>
/// Helpers for the objects of the game's screens and entities.
/// </summary>
public static class UIHelper
{
	/// <summary>
	/// The first object named name among go's children and their children, or null.
	/// </summary>
	public static GameObject FindInChildren(GameObject go, string name)
	{
		foreach (Transform child in go.GetComponentsInChildren<Transform>(true))
		{
			if (child.gameObject != go && child.name == name)
			{
				return child.gameObject;
			}
		}
		return null;
	}

	/// <summary>
	/// The child of go named by number ("1", "2", ...), or null.
	/// </summary>
	public static GameObject GetChildByNumber(GameObject go, int number)
	{
		Transform child = go.transform.Find(number.ToString());
		return child == null ? null : child.gameObject;
	}

	/// <summary>
	/// Takes away the placeholders that lay out a screen in the editor (objects named Placeholder).
	/// </summary>
	public static void DestroyPlaceholders(GameObject go)
	{
		foreach (Transform child in go.GetComponentsInChildren<Transform>(true))
		{
			if (child.name == "Placeholder")
			{
				child.parent = null;
				Object.Destroy(child.gameObject);
			}
		}
	}

	public static void RemoveAllChildren(GameObject go)
	{
		while (go.transform.childCount > 0)
		{
			Transform child = go.transform.GetChild(0);
			child.parent = null;
			Object.Destroy(child.gameObject);
		}
	}

	public static void SetIcon(string icon, UISprite sprite)
	{
		sprite.spriteName = icon;
	}
}
