// Stand-in for the UI toolkit plug-in (NGUI): a panel, the parent of widgets, with a depth, an
// alpha and an optional clipping rectangle that scroll views move.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
    public delegate void OnGeometryUpdated();
    public delegate void OnClippingMoved(UIPanel panel);

    public static List<UIPanel> list = new List<UIPanel>();

    public OnGeometryUpdated onGeometryUpdated;
    public OnClippingMoved onClipMove;

    [SerializeField] private float mAlpha = 1f;
    [SerializeField] private UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
    [SerializeField] private Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
    [SerializeField] private Vector2 mClipSoftness = new Vector2(4f, 4f);
    [SerializeField] private Vector2 mClipOffset = new Vector2(0f, 0f);
    [SerializeField] private int mDepth;
    [SerializeField] private int mSortingOrder;

    public override float alpha
    {
        get { return mAlpha; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (mAlpha == v) return;
            mAlpha = v;
            Invalidate(true);
        }
    }

    public int depth
    {
        get { return mDepth; }
        set
        {
            if (mDepth == value) return;
            mDepth = value;
            list.Sort(CompareFunc);
        }
    }

    public int sortingOrder
    {
        get { return mSortingOrder; }
        set { mSortingOrder = value; }
    }

    public UIDrawCall.Clipping clipping
    {
        get { return mClipping; }
        set
        {
            if (mClipping == value) return;
            mClipping = value;
            InvokeClipMove();
        }
    }

    public Vector2 clipOffset
    {
        get { return mClipOffset; }
        set
        {
            if (mClipOffset.x == value.x && mClipOffset.y == value.y) return;
            mClipOffset = value;
            InvokeClipMove();
        }
    }

    public Vector2 clipSoftness
    {
        get { return mClipSoftness; }
        set { mClipSoftness = value; }
    }

    /// <summary>The clipping rectangle as (centre x, centre y, width, height), before the offset.</summary>
    public Vector4 baseClipRegion
    {
        get { return mClipRange; }
        set
        {
            mClipRange = value;
            InvokeClipMove();
        }
    }

    /// <summary>The clipping rectangle with the offset applied; without clipping, the screen.</summary>
    public Vector4 finalClipRegion
    {
        get
        {
            Vector2 size = GetViewSize();
            if (mClipping != UIDrawCall.Clipping.None)
                return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, size.x, size.y);
            return new Vector4(0f, 0f, size.x, size.y);
        }
    }

    public float width => GetViewSize().x;
    public float height => GetViewSize().y;

    public override Vector3[] localCorners
    {
        get
        {
            Vector4 r = finalClipRegion;
            float x0 = r.x - 0.5f * r.z, y0 = r.y - 0.5f * r.w, x1 = x0 + r.z, y1 = y0 + r.w;
            return new[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
        }
    }

    public override Vector3[] worldCorners
    {
        get
        {
            Vector3[] c = localCorners;
            Transform t = transform;
            for (int i = 0; i < 4; ++i) c[i] = t.TransformPoint(c[i]);
            return c;
        }
    }

    /// <summary>The size of the visible area: the clipping rectangle, or the root's screen.</summary>
    public Vector2 GetViewSize()
    {
        if (mClipping != UIDrawCall.Clipping.None) return new Vector2(mClipRange.z, mClipRange.w);
        UIRoot r = root;
        float h = r != null ? r.activeHeight : Screen.height;
        float w = Screen.height > 0 ? h * Screen.width / Screen.height : h;
        return new Vector2(w, h);
    }

    private void InvokeClipMove()
    {
        if (onClipMove != null) onClipMove(this);
    }

    /// <summary>Lets every widget of the panel rebuild at the next frame.</summary>
    public void SetDirty()
    {
        foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true)) w.MarkAsChanged();
    }

    /// <summary>Brings the panel up to date at once: the widgets rebuild and the listeners hear of it.</summary>
    public void Refresh()
    {
        SetDirty();
        if (onGeometryUpdated != null) onGeometryUpdated();
    }

    public static int CompareFunc(UIPanel a, UIPanel b)
    {
        if (a == b) return 0;
        if (a == null) return 1;
        if (b == null) return -1;
        return a.mDepth.CompareTo(b.mDepth);
    }

    /// <summary>The panel that holds trans; a new one on trans when there is none and one is asked for.</summary>
    public static UIPanel Find(Transform trans, bool createIfMissing, int layer)
    {
        UIPanel panel = NGUITools.FindInParents<UIPanel>(trans);
        if (panel == null && createIfMissing && trans != null)
        {
            panel = trans.gameObject.AddComponent<UIPanel>();
            if (layer >= 0) NGUITools.SetLayer(trans.gameObject, layer);
        }
        return panel;
    }

    protected override void OnEnable()
    {
        if (!list.Contains(this))
        {
            list.Add(this);
            list.Sort(CompareFunc);
        }
        base.OnEnable();
    }

    protected virtual void OnDisable()
    {
        list.Remove(this);
    }
}
