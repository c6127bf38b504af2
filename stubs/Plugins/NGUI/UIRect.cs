// Stand-in for the UI toolkit plug-in (NGUI): the base of widgets and panels, with the four
// anchors that tie its edges to another object's rectangle.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public enum AnchorUpdate
    {
        OnEnable,
        OnUpdate,
        OnStart,
    }

    [Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;
        [NonSerialized] public UIRect rect;

        public AnchorPoint() { }
        public AnchorPoint(float relative) { this.relative = relative; }

        public void Set(float relative, float absolute)
        {
            this.relative = relative;
            this.absolute = Mathf.FloorToInt(absolute + 0.5f);
        }

        public void Set(Transform target, float relative, float absolute)
        {
            this.target = target;
            this.relative = relative;
            this.absolute = Mathf.FloorToInt(absolute + 0.5f);
        }
    }

    public AnchorPoint leftAnchor = new AnchorPoint(0f);
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint(0f);
    public AnchorPoint topAnchor = new AnchorPoint(1f);
    public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

    protected bool mChanged = true;
    private bool mAnchorsCached;

    public GameObject cachedGameObject => gameObject;
    public Transform cachedTransform => transform;

    public abstract float alpha { get; set; }

    public abstract Vector3[] localCorners { get; }
    public abstract Vector3[] worldCorners { get; }

    public bool isAnchored =>
        (leftAnchor.target || rightAnchor.target || bottomAnchor.target || topAnchor.target);

    public UIRoot root => NGUITools.FindInParents<UIRoot>(gameObject);

    public Camera anchorCamera => NGUITools.FindCameraForLayer(gameObject.layer);

    public virtual void Invalidate(bool includeChildren)
    {
        mChanged = true;
        if (!includeChildren) return;
        foreach (UIRect r in GetComponentsInChildren<UIRect>(true))
            if (r != this) r.mChanged = true;
    }

    public void SetAnchor(Transform t)
    {
        leftAnchor.target = t;
        rightAnchor.target = t;
        topAnchor.target = t;
        bottomAnchor.target = t;
        ResetAnchors();
        UpdateAnchors();
    }

    public void SetAnchor(GameObject go) => SetAnchor(go != null ? go.transform : null);

    /// <summary>Anchors the four edges to the target's edges, offset by the given pixels.</summary>
    public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
    {
        Transform t = go != null ? go.transform : null;
        leftAnchor.Set(t, 0f, left);
        rightAnchor.Set(t, 1f, right);
        bottomAnchor.Set(t, 0f, bottom);
        topAnchor.Set(t, 1f, top);
        ResetAnchors();
        UpdateAnchors();
    }

    public void ResetAnchors()
    {
        mAnchorsCached = true;
        leftAnchor.rect = leftAnchor.target ? leftAnchor.target.GetComponent<UIRect>() : null;
        rightAnchor.rect = rightAnchor.target ? rightAnchor.target.GetComponent<UIRect>() : null;
        bottomAnchor.rect = bottomAnchor.target ? bottomAnchor.target.GetComponent<UIRect>() : null;
        topAnchor.rect = topAnchor.target ? topAnchor.target.GetComponent<UIRect>() : null;
    }

    /// <summary>Moves the edges to where the anchors put them on their targets' rectangles.</summary>
    public void UpdateAnchors()
    {
        if (!isAnchored) return;
        if (!mAnchorsCached) ResetAnchors();
        OnAnchor();
    }

    protected virtual void OnAnchor() { }

    /// <summary>The x or y of an anchor's target edge, in the space of this rect's parent.</summary>
    protected bool GetAnchorEdge(AnchorPoint ap, bool horizontal, out float edge)
    {
        edge = 0f;
        if (!ap.target) return false;
        Vector3[] corners = ap.rect != null ? ap.rect.worldCorners : null;
        Transform parent = transform.parent;
        Vector3 a, b;
        if (corners != null)
        {
            a = corners[0];
            b = corners[2];
        }
        else
        {
            // This stub treats any target without a UIRect as a single point, a camera included;
            // NGUI uses the edges of a camera target's view.
            a = b = ap.target.position;
        }
        if (parent != null)
        {
            a = parent.InverseTransformPoint(a);
            b = parent.InverseTransformPoint(b);
        }
        edge = horizontal ? Mathf.Lerp(a.x, b.x, ap.relative) + ap.absolute : Mathf.Lerp(a.y, b.y, ap.relative) + ap.absolute;
        return true;
    }

    protected virtual void OnEnable()
    {
        mChanged = true;
        if (updateAnchors == AnchorUpdate.OnEnable) UpdateAnchors();
    }

    protected virtual void Start()
    {
        if (updateAnchors == AnchorUpdate.OnStart) UpdateAnchors();
    }

    protected virtual void Update()
    {
        if (updateAnchors == AnchorUpdate.OnUpdate) UpdateAnchors();
    }
}
