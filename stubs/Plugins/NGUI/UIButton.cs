// Stand-in for the UI toolkit plug-in (NGUI): buttons. A button colours its target by its state
// (normal, hover, pressed, disabled), swaps its sprite, and on a click runs its onClick list.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    public enum State
    {
        Normal,
        Hover,
        Pressed,
        Disabled,
    }

    public GameObject tweenTarget;
    public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
    public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
    public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
    public float duration = 0.2f;

    [System.NonSerialized] protected State mState = State.Normal;
    [System.NonSerialized] protected Color mDefaultColor;
    [System.NonSerialized] protected bool mInitDone;
    [System.NonSerialized] protected UIWidget mWidget;

    public State state
    {
        get { return mState; }
        set { SetState(value, false); }
    }

    /// <summary>The colour of the target in the normal state.</summary>
    public Color defaultColor
    {
        get
        {
            if (!mInitDone) OnInit();
            return mDefaultColor;
        }
        set
        {
            if (!mInitDone) OnInit();
            mDefaultColor = value;
            if (mState == State.Normal) UpdateColor(true);
        }
    }

    public virtual bool isEnabled
    {
        get { return enabled; }
        set { enabled = value; }
    }

    protected virtual void Awake()
    {
        if (!mInitDone) OnInit();
    }

    protected virtual void OnInit()
    {
        mInitDone = true;
        if (tweenTarget == null) tweenTarget = gameObject;
        mWidget = tweenTarget.GetComponent<UIWidget>();
        // Only a widget's colour is read in this stub; when the target has no widget, NGUI also
        // takes a renderer's material colour or a light's colour.
        mDefaultColor = mWidget != null ? mWidget.color : new Color(1f, 1f, 1f, 1f);
    }

    /// <summary>
    /// This stub has no OnHover handler, so Hover is entered only by setting the state; NGUI's
    /// UIButtonColor handles hover, and on a release over the button it goes back to Hover rather
    /// than Normal.
    /// </summary>
    protected virtual void OnPress(bool isPressed)
    {
        if (isEnabled) SetState(isPressed ? State.Pressed : State.Normal, false);
    }

    public virtual void SetState(State state, bool instant)
    {
        if (!mInitDone) OnInit();
        mState = state;
        UpdateColor(instant);
    }

    /// <summary>Gives the target the colour of the current state: at once, or tweened over duration.</summary>
    public void UpdateColor(bool instant)
    {
        if (!mInitDone) OnInit();
        if (mWidget == null) return;
        Color c;
        switch (mState)
        {
            case State.Hover: c = hover; break;
            case State.Pressed: c = pressed; break;
            case State.Disabled: c = disabledColor; break;
            default: c = mDefaultColor; break;
        }
        TweenColor.Begin(tweenTarget, instant ? 0f : duration, c);
    }
}

public class UIButton : UIButtonColor
{
    public static UIButton current;

    public string hoverSprite;
    public string pressedSprite;
    public string disabledSprite;
    public List<EventDelegate> onClick = new List<EventDelegate>();

    [System.NonSerialized] private UISprite mSprite;
    [System.NonSerialized] private string mNormalSprite;

    /// <summary>Whether the button takes clicks: it is on and its collider (if any) is on.</summary>
    public override bool isEnabled
    {
        get
        {
            if (!enabled) return false;
            // Only a 3D Collider is checked in this stub; NGUI checks a Collider2D as well.
            Collider col = GetComponent<Collider>();
            return col == null || col.enabled;
        }
        set
        {
            if (isEnabled == value) return;
            Collider col = GetComponent<Collider>();
            if (col != null) col.enabled = value;
            else enabled = value;
            SetState(value ? State.Normal : State.Disabled, false);
        }
    }

    /// <summary>The sprite shown in the normal state.</summary>
    public string normalSprite
    {
        get
        {
            if (!mInitDone) OnInit();
            return mNormalSprite;
        }
        set
        {
            if (!mInitDone) OnInit();
            mNormalSprite = value;
            if (mState == State.Normal && mSprite != null) mSprite.spriteName = value;
        }
    }

    protected override void OnInit()
    {
        base.OnInit();
        mSprite = mWidget as UISprite;
        if (mSprite != null && mNormalSprite == null) mNormalSprite = mSprite.spriteName;
    }

    protected virtual void OnEnable()
    {
        if (!mInitDone) OnInit();
        if (isEnabled) SetState(State.Normal, true);
        else SetState(State.Disabled, true);
    }

    protected virtual void OnClick()
    {
        if (current != null || !isEnabled) return;
        current = this;
        EventDelegate.Execute(onClick);
        current = null;
    }

    public override void SetState(State state, bool immediate)
    {
        base.SetState(state, immediate);
        if (mSprite == null) return;
        string name;
        switch (state)
        {
            case State.Hover: name = string.IsNullOrEmpty(hoverSprite) ? mNormalSprite : hoverSprite; break;
            case State.Pressed: name = string.IsNullOrEmpty(pressedSprite) ? mNormalSprite : pressedSprite; break;
            case State.Disabled: name = string.IsNullOrEmpty(disabledSprite) ? mNormalSprite : disabledSprite; break;
            default: name = mNormalSprite; break;
        }
        if (!string.IsNullOrEmpty(name)) mSprite.spriteName = name;
    }
}
