/*
 * Recolours the _Color of every material under an object, inactive children included. Each
 * material's colour from before its first highlight is kept in a static map until SetUnhighlighted
 * restores it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tints the materials of an object and its children: a highlight in a colour (which
/// SetUnhighlighted takes off, giving each material its colour back) and a transparency.
/// </summary>
public static class TextureHelper
{
	private const string ColorProperty = "_Color";

	private static readonly Dictionary<Material, Color> _colorsBeforeHighlight = new Dictionary<Material, Color>();

	private static IEnumerable<Material> Materials(GameObject go)
	{
		foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>(true))
		{
			// Renderer.materials gives each renderer its own material instances, so tinting one
			// object leaves other objects that share the material unchanged.
			foreach (Material material in renderer.materials)
			{
				yield return material;
			}
		}
	}

	public static bool IsHighlighted(GameObject go)
	{
		foreach (Material material in Materials(go))
		{
			if (_colorsBeforeHighlight.ContainsKey(material))
			{
				return true;
			}
		}
		return false;
	}

	public static void SetHighlighted(GameObject go, Color color)
	{
		foreach (Material material in Materials(go))
		{
			// Only the first highlight records a colour. Highlighting red, then blue, then
			// unhighlighting restores the original colour, not red.
			if (!_colorsBeforeHighlight.ContainsKey(material))
			{
				_colorsBeforeHighlight[material] = material.GetColor(ColorProperty);
			}
			material.SetColor(ColorProperty, color);
		}
	}

	public static void SetUnhighlighted(GameObject go)
	{
		foreach (Material material in Materials(go))
		{
			Color color;
			if (_colorsBeforeHighlight.TryGetValue(material, out color))
			{
				material.SetColor(ColorProperty, color);
				_colorsBeforeHighlight.Remove(material);
			}
		}
	}

	public static void SetTransparency(GameObject go, float alpha)
	{
		foreach (Material material in Materials(go))
		{
			// Only alpha changes here; any colour saved for a highlight is left as it was.
			Color color = material.GetColor(ColorProperty);
			color.a = alpha;
			material.SetColor(ColorProperty, color);
		}
	}
}
