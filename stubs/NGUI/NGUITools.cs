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

    // A new widget of type T on a child of parent.
    public static T AddWidget<T>(GameObject parent) where T : UIWidget
    {
        GameObject child = new GameObject(typeof(T).Name);
        child.transform.SetParent(parent.transform, false);
        return child.AddComponent<T>();
    }

    public static void Destroy(Object obj)
    {
        Object.Destroy(obj);
    }
}
