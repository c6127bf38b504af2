// Stand-in for the UI toolkit plug-in (NGUI): a rectangle drawn in a panel. It holds and reports
// its colour, alpha, size, depth and pivot; nothing is rendered.
using UnityEngine;

public class UIWidget : UIRect
{
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
    }

    [SerializeField] protected Color mColor = new Color(1f, 1f, 1f, 1f);
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth = 0;
    [SerializeField] protected Material mMat;
    [SerializeField] protected Shader mShader;

    public bool autoResizeBoxCollider = false;
    public UIDrawCall.OnRenderCallback onRender;

    private UIPanel mPanel;

    public Color color
    {
        get { return mColor; }
        set
        {
            if (mColor.r == value.r && mColor.g == value.g && mColor.b == value.b && mColor.a == value.a) return;
            mColor = value;
            Invalidate(true);
        }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set
        {
            if (mColor.a == value) return;
            mColor.a = value;
            Invalidate(true);
        }
    }

    public Pivot pivot
    {
        get { return mPivot; }
        set
        {
            if (mPivot == value) return;
            // The rectangle stays where it is on screen: the position moves with the pivot.
            Vector3 before = localCorners[0];
            mPivot = value;
            Vector3 after = localCorners[0];
            Transform t = transform;
            Vector3 scale = t.localScale;
            t.localPosition = t.localPosition + new Vector3((before.x - after.x) * scale.x, (before.y - after.y) * scale.y, 0f);
            MarkAsChanged();
        }
    }

    /// <summary>The pivot as a fraction of the size: (0,0) bottom-left, (1,1) top-right.</summary>
    private Vector2 pivotOffset => NGUIMath.GetPivotOffset(mPivot);

    public int width
    {
        get { return mWidth; }
        set { SetDimensions(value, mHeight); }
    }

    public int height
    {
        get { return mHeight; }
        set { SetDimensions(mWidth, value); }
    }

    public int depth
    {
        get { return mDepth; }
        set
        {
            if (mDepth == value) return;
            mDepth = value;
            MarkAsChanged();
        }
    }

    public Vector2 localSize => new Vector2(mWidth, mHeight);

    /// <summary>The rectangle as (left, bottom, right, top) around the pivot.</summary>
    public virtual Vector4 drawingDimensions
    {
        get
        {
            Vector2 offset = pivotOffset;
            float x0 = -offset.x * mWidth;
            float y0 = -offset.y * mHeight;
            return new Vector4(x0, y0, x0 + mWidth, y0 + mHeight);
        }
    }

    /// <summary>Bottom-left, top-left, top-right, bottom-right, around the pivot.</summary>
    public override Vector3[] localCorners
    {
        get
        {
            Vector2 offset = pivotOffset;
            float x0 = -offset.x * mWidth;
            float y0 = -offset.y * mHeight;
            float x1 = x0 + mWidth;
            float y1 = y0 + mHeight;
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

    public Vector3 localCenter
    {
        get
        {
            Vector3[] c = localCorners;
            return Vector3.Lerp(c[0], c[2], 0.5f);
        }
    }

    public Vector3 worldCenter => transform.TransformPoint(localCenter);

    public UIPanel panel
    {
        get
        {
            if (mPanel == null) mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
            return mPanel;
        }
        set { mPanel = value; }
    }

    public virtual Material material
    {
        get { return mMat; }
        set
        {
            if (mMat == value) return;
            mMat = value;
            MarkAsChanged();
        }
    }

    public virtual Texture mainTexture
    {
        get { return mMat != null ? mMat.mainTexture : null; }
        // Any texture set here is ignored in this stub, while NGUI's base widget throws
        // NotImplementedException from this setter.
        set { }
    }

    public virtual Shader shader
    {
        get { return mMat != null ? mMat.shader : mShader; }
        // The value is stored and returned when there is no material in this stub, while NGUI's
        // base widget throws NotImplementedException from this setter.
        set { mShader = value; }
    }

    /// <summary>
    /// Only the widget's own alpha and active state count in this stub; NGUI also checks panel
    /// clipping and the final alpha, which includes the alpha of parent rects.
    /// </summary>
    public bool isVisible => enabled && gameObject.activeInHierarchy && mColor.a > 0f;

    public void SetDimensions(int w, int h)
    {
        w = Mathf.Max(w, 2);
        h = Mathf.Max(h, 2);
        if (mWidth == w && mHeight == h) return;
        mWidth = w;
        mHeight = h;
        if (autoResizeBoxCollider) ResizeCollider();
        MarkAsChanged();
    }

    /// <summary>Sets the size and moves the widget so that its bottom-left corner is at (x, y).</summary>
    public void SetRect(float x, float y, float width, float height)
    {
        Vector2 offset = pivotOffset;
        float fx = Mathf.Lerp(x, x + width, offset.x);
        float fy = Mathf.Lerp(y, y + height, offset.y);
        int w = Mathf.FloorToInt(width + 0.5f);
        int h = Mathf.FloorToInt(height + 0.5f);
        if (offset.x == 0.5f) w = (w >> 1) << 1;
        if (offset.y == 0.5f) h = (h >> 1) << 1;
        Transform t = transform;
        Vector3 pos = t.localPosition;
        pos.x = Mathf.FloorToInt(fx + 0.5f);
        pos.y = Mathf.FloorToInt(fy + 0.5f);
        t.localPosition = pos;
        SetDimensions(w, h);
    }

    public void ResizeCollider()
    {
        BoxCollider box = GetComponent<BoxCollider>();
        if (box == null) return;
        Vector4 d = drawingDimensions;
        box.center = new Vector3((d.x + d.z) * 0.5f, (d.y + d.w) * 0.5f, 0f);
        box.size = new Vector3(d.z - d.x, d.w - d.y, 0f);
    }

    public virtual void MarkAsChanged()
    {
        // Only the flag is set in this stub; in NGUI, marking a widget as changed also makes its
        // panel rebuild the draw calls.
        mChanged = true;
    }

    public void SetDirty() => MarkAsChanged();

    public virtual void MakePixelPerfect()
    {
        Transform t = transform;
        Vector3 pos = t.localPosition;
        pos.x = Mathf.RoundToInt(pos.x);
        pos.y = Mathf.RoundToInt(pos.y);
        pos.z = Mathf.RoundToInt(pos.z);
        t.localPosition = pos;
        Vector3 ls = t.localScale;
        t.localScale = new Vector3(ls.x < 0f ? -1f : 1f, ls.y < 0f ? -1f : 1f, 1f);
    }

    public Bounds CalculateBounds() => CalculateBounds(null);

    /// <summary>The rectangle's bounds in the space of relativeParent (its own space if null).</summary>
    public Bounds CalculateBounds(Transform relativeParent)
    {
        Vector3[] c = relativeParent == null ? localCorners : worldCorners;
        if (relativeParent != null)
            for (int i = 0; i < 4; ++i) c[i] = relativeParent.InverseTransformPoint(c[i]);
        return NGUIMath.BoundsOf(c, 4);
    }

    protected override void OnAnchor()
    {
        Vector3[] c = localCorners;
        Transform t = transform;
        Vector3 pos = t.localPosition;
        float left = pos.x + c[0].x, bottom = pos.y + c[0].y, right = pos.x + c[2].x, top = pos.y + c[2].y;
        float v;
        if (GetAnchorEdge(leftAnchor, true, out v)) left = v;
        if (GetAnchorEdge(rightAnchor, true, out v)) right = v;
        if (GetAnchorEdge(bottomAnchor, false, out v)) bottom = v;
        if (GetAnchorEdge(topAnchor, false, out v)) top = v;
        SetRect(left, bottom, right - left, top - bottom);
    }

    protected override void OnEnable()
    {
        mPanel = null;
        base.OnEnable();
    }
}
