// Stand-in for the UI toolkit plug-in (NGUI): springs that move a clipped panel (and its clip
// offset with it, so the content slides under the window) or an object toward a target.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public static SpringPanel current;

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    private UIPanel mPanel;
    private UIScrollView mDrag;

    private void Start()
    {
        mPanel = GetComponent<UIPanel>();
        mDrag = GetComponent<UIScrollView>();
    }

    private void Update()
    {
        AdvanceTowardsPosition();
    }

    /// <summary>One frame of the spring; at the target it stops and runs onFinished.</summary>
    protected virtual void AdvanceTowardsPosition()
    {
        if (mPanel == null) mPanel = GetComponent<UIPanel>();
        float delta = RealTime.deltaTime;
        bool done = false;
        Transform t = transform;
        Vector3 before = t.localPosition;
        Vector3 after = NGUIMath.SpringLerp(before, target, strength, delta);
        Vector3 gap = after - target;
        if (gap.x * gap.x + gap.y * gap.y + gap.z * gap.z < 0.01f)
        {
            after = target;
            enabled = false;
            done = true;
        }
        t.localPosition = after;
        Vector3 offset = after - before;
        if (mPanel != null)
        {
            Vector2 co = mPanel.clipOffset;
            co.x -= offset.x;
            co.y -= offset.y;
            mPanel.clipOffset = co;
        }
        if (mDrag != null) mDrag.UpdateScrollbars(false);
        if (done && onFinished != null)
        {
            current = this;
            onFinished();
            current = null;
        }
    }

    /// <summary>Starts springing the panel on go toward pos at the given strength.</summary>
    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}

/// <summary>Springs the object's local position toward target.</summary>
public class SpringPosition : MonoBehaviour
{
    public delegate void OnFinished();

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public bool ignoreTimeScale = false;
    public OnFinished onFinished;

    private void Update()
    {
        float delta = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
        Transform t = transform;
        Vector3 after = NGUIMath.SpringLerp(t.localPosition, target, strength, delta);
        Vector3 gap = after - target;
        if (gap.x * gap.x + gap.y * gap.y + gap.z * gap.z < 0.01f)
        {
            t.localPosition = target;
            enabled = false;
            if (onFinished != null) onFinished();
            return;
        }
        t.localPosition = after;
    }

    public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPosition sp = go.GetComponent<SpringPosition>();
        if (sp == null) sp = go.AddComponent<SpringPosition>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}
