// Stand-in for NGUI's NGUITools: helpers to add children under a parent and to mark widgets as changed.
using UnityEngine;

public static class NGUITools
{
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab);
        if (go != null && parent != null)
        {
            Attach(parent, go);
        }
        return go;
    }

    public static GameObject AddChild(Transform parent, GameObject prefab)
    {
        return AddChild(parent != null ? parent.gameObject : null, prefab);
    }

    public static T AddChild<T>(GameObject parent) where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name);
        if (parent != null)
        {
            Attach(parent, go);
        }
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Calls MarkAsChanged on each widget here; NGUI instead tells every UIRect below the object
    /// that its parent has changed.
    /// </summary>
    public static void MarkParentAsChanged(GameObject go)
    {
        if (go == null)
        {
            return;
        }
        foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>())
        {
            w.MarkAsChanged();
        }
    }

    private static void Attach(GameObject parent, GameObject go)
    {
        Transform t = go.transform;
        t.SetParent(parent.transform, false);
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
    }
}
