/*
 * Finds the object in a hierarchy that carries a given component, and resets a legacy Animation to
 * its clip's first frame by playing, rewinding, sampling and then stopping it.
 */
using UnityEngine;

public static class GameHelper
{
	public static GameObject FindComponent<T>(GameObject go) where T : Component
	{
		// The parent wins over the object itself, then children; when none has T, the object is
		// returned unchanged.
		if (go.transform.parent != null
			&& go.transform.parent.GetComponent<T>() != null)
		{
			return go.transform.parent.gameObject;
		}
		if (go.GetComponent<T>() != null)
		{
			return go;
		}
		T component = go.GetComponentInChildren<T>();
		if (component != null)
		{
			return component.gameObject;
		}
		return go;
	}

	public static void ResetAnimation(Animation anim)
	{
		if (anim != null)
		{
			anim.PlayAnimation(anim.clip.name, PlayMode.StopSameLayer);
			anim.Rewind();
			anim.Sample();
			anim.Stop();
		}
	}
}
