using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A fragment of a story in the Hall of Heroes: its piece of glass (Mesh, shown once placed), its
/// lights, and its effects (children of Effects, shown by name). A tap on it (OnTap, from the
/// hall's gestures) goes to TapAction.
/// </summary>
public class HallOfHeroesFragment : MonoBehaviour
{
	public GameObject Mesh;
	public GameObject Effects;

	public Action<HallOfHeroesFragment, Vector3> TapAction;

	public ProtoStoryBookFragment ProtoFragment { get; private set; }

	/// <summary>
	/// Where the effects sit from the fragment, once its mesh is centred for staging.
	/// </summary>
	public Vector3 FxOffset { get; set; }

	public void Setup(ProtoStoryBookFragment fragment)
	{
		ProtoFragment = fragment;
		HideEffects(null);
	}

	public void Show(bool show)
	{
		Mesh.SetActive(show);
	}

	public bool IsShown()
	{
		return Mesh.activeSelf;
	}

	public void EnableLights(bool enable)
	{
		foreach (Light light in GetComponentsInChildren<Light>(true))
		{
			light.enabled = enable;
		}
	}

	public MeshFilter GetMeshFilter()
	{
		return Mesh.GetComponent<MeshFilter>();
	}

	public IEnumerable<GameObject> GetEffects()
	{
		List<GameObject> effects = new List<GameObject>();
		for (int i = 0; i < Effects.transform.childCount; i++)
		{
			effects.Add(Effects.transform.GetChild(i).gameObject);
		}
		return effects;
	}

	public bool IsEffectShown(string name)
	{
		Transform effect = Effects.transform.Find(name);
		return effect != null && effect.gameObject.activeSelf;
	}

	public void ShowEffects(string[] names)
	{
		SetEffects(names, true);
	}

	/// <summary>
	/// Hides the effects named, or all of them with none named.
	/// </summary>
	public void HideEffects(string[] names)
	{
		SetEffects(names, false);
	}

	private void SetEffects(string[] names, bool show)
	{
		foreach (GameObject effect in GetEffects())
		{
			if (names == null || names.Contains(effect.name))
			{
				effect.SetActive(show);
			}
		}
	}

	private void OnTap(Vector3 position)
	{
		if (TapAction != null)
		{
			TapAction(this, position);
		}
	}
}
