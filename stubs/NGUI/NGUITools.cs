// Stand-in for the NGUI toolkit's helpers.
using UnityEngine;

public static class NGUITools
{
    // A copy of the prefab, put under parent.
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject child = (GameObject)Object.Instantiate(prefab);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    public static void Destroy(Object obj)
    {
        Object.Destroy(obj);
    }
}
