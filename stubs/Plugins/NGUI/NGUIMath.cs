// Stand-in for the UI toolkit plug-in (NGUI): the toolkit's maths helpers.
using System;
using UnityEngine;

public static class NGUIMath
{
    /// <summary>The pivot as a fraction of a rectangle: x 0 left, 1 right; y 0 bottom, 1 top.</summary>
    public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
    {
        Vector2 v = new Vector2(0.5f, 0.5f);
        if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.BottomLeft) v.x = 0f;
        else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) v.x = 1f;
        if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) v.y = 1f;
        else if (pv == UIWidget.Pivot.BottomLeft || pv == UIWidget.Pivot.Bottom || pv == UIWidget.Pivot.BottomRight) v.y = 0f;
        return v;
    }

    /// <summary>Moves from toward to, closing the gap at a rate set by strength, over deltaTime seconds.</summary>
    public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
    {
        return Vector3.Lerp(from, to, SpringFactor(strength, deltaTime));
    }

    public static float SpringLerp(float from, float to, float strength, float deltaTime)
    {
        return Mathf.Lerp(from, to, SpringFactor(strength, deltaTime));
    }

    private static float SpringFactor(float strength, float deltaTime)
    {
        if (deltaTime > 1f) deltaTime = 1f;
        return 1f - (float)Math.Exp(-strength * deltaTime);
    }

    /// <summary>The bounds of every widget under trans, in trans's own space.</summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform trans) => CalculateRelativeWidgetBounds(trans, trans);

    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
    {
        UIWidget[] widgets = content.GetComponentsInChildren<UIWidget>();
        if (widgets.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
        Vector3[] points = new Vector3[widgets.Length * 4];
        int n = 0;
        foreach (UIWidget w in widgets)
        {
            if (!w.enabled) continue;
            foreach (Vector3 c in w.worldCorners) points[n++] = relativeTo.InverseTransformPoint(c);
        }
        return n == 0 ? new Bounds(Vector3.zero, Vector3.zero) : BoundsOf(points, n);
    }

    internal static Bounds BoundsOf(Vector3[] points, int count)
    {
        Vector3 min = points[0], max = points[0];
        for (int i = 1; i < count; ++i)
        {
            Vector3 p = points[i];
            min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
            max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
        }
        return new Bounds((min + max) * 0.5f, max - min);
    }
}
