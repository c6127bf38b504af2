// Stand-in for the UI toolkit plug-in (NGUI): the toolkit's helpers for building and switching
// parts of the UI tree.
using System.Reflection;
using UnityEngine;

public static class NGUITools
{
    /// <summary>A new empty child of parent, on parent's layer.</summary>
    public static GameObject AddChild(GameObject parent) => AddChild(parent, true);

    public static GameObject AddChild(GameObject parent, bool undo)
    {
        GameObject go = new GameObject();
        if (parent != null) Attach(go, parent);
        return go;
    }

    /// <summary>A copy of prefab, put under parent with a reset local transform and parent's layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab);
        if (go != null && parent != null) Attach(go, parent);
        return go;
    }

    /// <summary>A new child of parent carrying a new component T, named after T.</summary>
    public static T AddChild<T>(GameObject parent) where T : Component
    {
        GameObject go = AddChild(parent);
        go.name = typeof(T).Name;
        return go.AddComponent<T>();
    }

    private static void Attach(GameObject go, GameObject parent)
    {
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
    }

    public static void SetActive(GameObject go, bool state) => SetActive(go, state, true);

    public static void SetActive(GameObject go, bool state, bool compatibilityMode)
    {
        if (go == null) return;
        go.SetActive(state);
    }

    public static void SetActiveChildren(GameObject go, bool state)
    {
        Transform t = go.transform;
        for (int i = 0, n = t.childCount; i < n; ++i) SetActive(t.GetChild(i).gameObject, state);
    }

    public static bool GetActive(GameObject go) => go && go.activeInHierarchy;

    public static bool GetActive(Behaviour mb) => mb && mb.enabled && mb.gameObject.activeInHierarchy;

    /// <summary>Puts the object and everything under it on the layer.</summary>
    public static void SetLayer(GameObject go, int layer)
    {
        go.layer = layer;
        Transform t = go.transform;
        for (int i = 0, n = t.childCount; i < n; ++i) SetLayer(t.GetChild(i).gameObject, layer);
    }

    /// <summary>Destroys the object; a game object is first taken out of its parent.</summary>
    public static void Destroy(Object obj)
    {
        if (!obj) return;
        if (obj is Transform tr) obj = tr.gameObject;
        if (obj is GameObject go) go.transform.parent = null;
        Object.Destroy(obj);
    }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        return go == null ? null : FindInParents<T>(go.transform);
    }

    public static T FindInParents<T>(Transform trans) where T : Component
    {
        for (Transform t = trans; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null) return comp;
        }
        return null;
    }

    /// <summary>The first enabled camera that draws the layer.</summary>
    public static Camera FindCameraForLayer(int layer)
    {
        int mask = 1 << layer;
        foreach (Camera cam in Object.FindObjectsOfType<Camera>())
            if (cam.enabled && (cam.cullingMask & mask) != 0) return cam;
        return null;
    }

    /// <summary>Calls the named method on every T under root.</summary>
    public static void ExecuteAll<T>(GameObject root, string funcName) where T : Component
    {
        foreach (T comp in root.GetComponentsInChildren<T>())
        {
            for (System.Type type = comp.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo m = type.GetMethod(funcName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
                if (m == null) continue;
                m.Invoke(comp, null);
                break;
            }
        }
    }

    /// <summary>A box collider fitted to the object's widgets, so that touches reach it.</summary>
    public static BoxCollider AddWidgetCollider(GameObject go)
    {
        if (go == null) return null;
        BoxCollider box = go.GetComponent<BoxCollider>();
        if (box == null) box = go.AddComponent<BoxCollider>();
        Bounds widgetBounds = NGUIMath.CalculateRelativeWidgetBounds(go.transform);
        box.center = widgetBounds.center;
        box.size = new Vector3(widgetBounds.size.x, widgetBounds.size.y, 0f);
        return box;
    }

    /// <summary>Adds the adjustment to the depth of every panel, or else every widget, under go.</summary>
    public static int AdjustDepth(GameObject go, int adjustment)
    {
        if (go == null) return 0;
        UIPanel panel = go.GetComponent<UIPanel>();
        if (panel != null)
        {
            foreach (UIPanel p in go.GetComponentsInChildren<UIPanel>(true)) p.depth += adjustment;
            return 1;
        }
        foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) w.depth += adjustment;
        return 2;
    }

    /// <summary>Tells every widget under go that its parent may have changed.</summary>
    public static void MarkParentAsChanged(GameObject go)
    {
        foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>())
        {
            w.panel = null;
            w.MarkAsChanged();
        }
    }
}
