// Stand-in for the UI toolkit plug-in (NGUI): a scroll view. It moves its clipped panel over the
// content (the panel's position and clip offset move together) and holds where it is; the drag
// amount (0 to 1 on each axis) places the content's edges at the window's edges.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
    public enum Movement
    {
        Horizontal,
        Vertical,
        Unrestricted,
        Custom,
    }

    public enum DragEffect
    {
        None,
        Momentum,
        MomentumAndSpring,
    }

    public enum ShowCondition
    {
        Always,
        OnlyIfNeeded,
        WhenDragging,
    }

    public delegate void OnDragFinished();

    public Movement movement = Movement.Horizontal;
    public DragEffect dragEffect = DragEffect.MomentumAndSpring;
    public bool restrictWithinPanel = true;
    public bool disableDragIfFits = false;
    public Vector2 customMovement = new Vector2(1f, 0f);
    public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
    public UIProgressBar horizontalScrollBar;
    public UIProgressBar verticalScrollBar;
    public ShowCondition showScrollBars = ShowCondition.OnlyIfNeeded;
    public OnDragFinished onDragFinished;

    [System.NonSerialized] public Vector3 currentMomentum = Vector3.zero;

    private UIPanel mPanel;
    private bool mPressed;
    private bool mDragStarted;
    private Vector2 mLastPos;

    public UIPanel panel
    {
        get
        {
            if (mPanel == null) mPanel = GetComponent<UIPanel>();
            return mPanel;
        }
    }

    public bool isDragging => mPressed && mDragStarted;

    /// <summary>The content's bounds in the scroll view's own space.</summary>
    public virtual Bounds bounds => NGUIMath.CalculateRelativeWidgetBounds(transform);

    public bool canMoveHorizontally =>
        movement == Movement.Horizontal || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.x != 0f);

    public bool canMoveVertically =>
        movement == Movement.Vertical || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.y != 0f);

    /// <summary>Whether the content is wider than the window.</summary>
    public virtual bool shouldMoveHorizontally
    {
        get
        {
            float size = bounds.size.x;
            if (panel.clipping == UIDrawCall.Clipping.SoftClip) size += panel.clipSoftness.x * 2f;
            return Mathf.RoundToInt(size - panel.width) > 0;
        }
    }

    /// <summary>Whether the content is taller than the window.</summary>
    public virtual bool shouldMoveVertically
    {
        get
        {
            float size = bounds.size.y;
            if (panel.clipping == UIDrawCall.Clipping.SoftClip) size += panel.clipSoftness.y * 2f;
            return Mathf.RoundToInt(size - panel.height) > 0;
        }
    }

    /// <summary>The content is measured anew on each call, so there is nothing to forget.</summary>
    public void InvalidateBounds() { }

    /// <summary>Moves the window by delta: the panel moves and its clip offset moves back.</summary>
    public virtual void MoveRelative(Vector3 relative)
    {
        Transform t = transform;
        t.localPosition = t.localPosition + relative;
        Vector2 co = panel.clipOffset;
        co.x -= relative.x;
        co.y -= relative.y;
        panel.clipOffset = co;
        UpdateScrollbars(false);
    }

    /// <summary>Places the window at the drag amounts: 0 shows the left (top) edge, 1 the right (bottom).</summary>
    public virtual void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        Bounds b = bounds;
        if (b.size.x == 0f && b.size.y == 0f) return;
        Vector4 clip = panel.finalClipRegion;
        float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
        Vector2 soft = panel.clipping == UIDrawCall.Clipping.SoftClip ? panel.clipSoftness : new Vector2(0f, 0f);
        float left = b.min.x + hx - soft.x, right = b.max.x - hx + soft.x;
        float bottom = b.min.y + hy - soft.y, top = b.max.y - hy + soft.y;
        if (right < left) left = right = (left + right) * 0.5f;
        if (top < bottom) top = bottom = (top + bottom) * 0.5f;
        float cx = canMoveHorizontally ? Mathf.Lerp(left, right, x) : clip.x;
        float cy = canMoveVertically ? Mathf.Lerp(top, bottom, y) : clip.y;
        if (canMoveHorizontally && right == left) cx = clip.x;
        if (canMoveVertically && top == bottom) cy = clip.y;
        MoveRelative(new Vector3(clip.x - cx, clip.y - cy, 0f));
        if (updateScrollbars) UpdateScrollbars(false);
    }

    /// <summary>Puts the window back at the content's start edge (the content pivot's side).</summary>
    public void ResetPosition()
    {
        Vector2 pv = NGUIMath.GetPivotOffset(contentPivot);
        SetDragAmount(pv.x, 1f - pv.y, true);
    }

    /// <summary>Moves the window to where the scroll bars' values put it.</summary>
    public virtual void UpdatePosition()
    {
        float x = horizontalScrollBar != null ? horizontalScrollBar.value : 0f;
        float y = verticalScrollBar != null ? verticalScrollBar.value : 0f;
        SetDragAmount(x, y, false);
    }

    public void UpdateScrollbars() => UpdateScrollbars(true);

    /// <summary>Gives the scroll bars the window's place and size over the content.</summary>
    public virtual void UpdateScrollbars(bool recalculateBounds)
    {
        if (horizontalScrollBar == null && verticalScrollBar == null) return;
        Bounds b = bounds;
        Vector4 clip = panel.finalClipRegion;
        if (horizontalScrollBar != null)
            SetBar(horizontalScrollBar, b.min.x, b.max.x, clip.x - clip.z * 0.5f, clip.x + clip.z * 0.5f, false);
        if (verticalScrollBar != null)
            SetBar(verticalScrollBar, b.min.y, b.max.y, clip.y - clip.w * 0.5f, clip.y + clip.w * 0.5f, true);
    }

    private static void SetBar(UIProgressBar bar, float contentMin, float contentMax, float viewMin, float viewMax, bool inverted)
    {
        float content = contentMax - contentMin;
        float view = viewMax - viewMin;
        float range = content - view;
        UIScrollBar sb = bar as UIScrollBar;
        if (sb != null) sb.barSize = content > 0f ? Mathf.Clamp01(view / content) : 1f;
        if (range <= 0f) return;
        float v = inverted ? (contentMax - viewMax) / range : (viewMin - contentMin) / range;
        UIProgressBar.current = bar;
        bar.value = Mathf.Clamp01(v);
        UIProgressBar.current = null;
    }

    /// <summary>The move that brings the content back inside the window, or a fitting content to its start edge.</summary>
    private Vector3 ConstrainOffset()
    {
        Bounds b = bounds;
        Vector4 clip = panel.finalClipRegion;
        Vector2 soft = panel.clipping == UIDrawCall.Clipping.SoftClip ? panel.clipSoftness : new Vector2(0f, 0f);
        float vMinX = clip.x - clip.z * 0.5f + soft.x, vMaxX = clip.x + clip.z * 0.5f - soft.x;
        float vMinY = clip.y - clip.w * 0.5f + soft.y, vMaxY = clip.y + clip.w * 0.5f - soft.y;
        Vector2 pv = NGUIMath.GetPivotOffset(contentPivot);
        return new Vector3(Constrain(b.min.x, b.max.x, vMinX, vMaxX, pv.x), Constrain(b.min.y, b.max.y, vMinY, vMaxY, pv.y), 0f);
    }

    private static float Constrain(float cMin, float cMax, float vMin, float vMax, float pivot)
    {
        float content = cMax - cMin, view = vMax - vMin;
        if (content <= view)
        {
            // The content fits: it sits at the pivot's side of the window.
            float target = Mathf.Lerp(vMin, vMax - content, pivot);
            return target - cMin;
        }
        if (cMin > vMin) return vMin - cMin;
        if (cMax < vMax) return vMax - cMax;
        return 0f;
    }

    public bool RestrictWithinBounds(bool instant) => RestrictWithinBounds(instant, true, true);

    /// <summary>Brings the content back inside the window, at once or by a spring.</summary>
    public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical)
    {
        Vector3 offset = ConstrainOffset();
        if (!horizontal || !canMoveHorizontally) offset.x = 0f;
        if (!vertical || !canMoveVertically) offset.y = 0f;
        if (offset.x * offset.x + offset.y * offset.y <= 0.1f) return false;
        if (!instant && dragEffect == DragEffect.MomentumAndSpring)
        {
            SpringPanel.Begin(gameObject, transform.localPosition + offset, 8f);
        }
        else
        {
            MoveRelative(offset);
            currentMomentum = Vector3.zero;
        }
        return true;
    }

    /// <summary>A press starts a drag; the release ends it, springs back inside and runs onDragFinished.</summary>
    public void Press(bool pressed)
    {
        if (pressed)
        {
            if (disableDragIfFits && !shouldMoveHorizontally && !shouldMoveVertically) return;
            mPressed = true;
            mDragStarted = false;
            currentMomentum = Vector3.zero;
            SpringPanel sp = GetComponent<SpringPanel>();
            if (sp != null) sp.enabled = false;
            if (UICamera.currentTouch != null) mLastPos = UICamera.currentTouch.pos;
        }
        else if (mPressed)
        {
            mPressed = false;
            if (restrictWithinPanel && panel.clipping != UIDrawCall.Clipping.None) RestrictWithinBounds(dragEffect == DragEffect.None);
            if (mDragStarted)
            {
                mDragStarted = false;
                if (onDragFinished != null) onDragFinished();
            }
        }
    }

    /// <summary>Moves the window with the current touch along the axes it may move on.</summary>
    public void Drag()
    {
        if (!mPressed || UICamera.currentTouch == null) return;
        mDragStarted = true;
        Vector2 pos = UICamera.currentTouch.pos;
        Vector2 d = new Vector2(pos.x - mLastPos.x, pos.y - mLastPos.y);
        mLastPos = pos;
        Vector3 offset = new Vector3(canMoveHorizontally ? d.x : 0f, canMoveVertically ? d.y : 0f, 0f);
        if (movement == Movement.Custom) offset = new Vector3(d.x * customMovement.x, d.y * customMovement.y, 0f);
        currentMomentum = offset;
        if (offset.x != 0f || offset.y != 0f) MoveRelative(offset);
    }
}
