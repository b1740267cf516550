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
