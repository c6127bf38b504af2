// Stand-in for the UI toolkit plug-in (NGUI): a check box. Setting its value runs onChange, and a
// toggle that is checked in a group unchecks the others of that group.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    public static List<UIToggle> list = new List<UIToggle>();
    public static UIToggle current;

    public int group = 0;
    public UIWidget activeSprite;
    public bool startsActive = false;
    public bool optionCanBeNone = false;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [System.NonSerialized] private bool mIsActive = true;
    [System.NonSerialized] private bool mStarted;

    public bool value
    {
        get { return mStarted ? mIsActive : startsActive; }
        set
        {
            if (!mStarted) startsActive = value;
            else if (group == 0 || value || optionCanBeNone) Set(value);
        }
    }

    private void OnEnable() { list.Add(this); }

    private void OnDisable() { list.Remove(this); }

    private void Start()
    {
        if (mStarted) return;
        mStarted = true;
        mIsActive = !startsActive;
        Set(startsActive);
    }

    private void OnClick()
    {
        if (enabled) value = !value;
    }

    private void Set(bool state)
    {
        if (!mStarted)
        {
            mStarted = true;
            mIsActive = !state;
        }
        if (mIsActive == state) return;
        if (state && group != 0)
        {
            foreach (UIToggle t in list.ToArray())
                if (t != this && t.group == group && t.mIsActive) t.Set(false);
        }
        mIsActive = state;
        // The mark appears or vanishes at once in this stub; NGUI fades it in or out with a tween
        // unless the change is instant.
        if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
        UIToggle before = current;
        current = this;
        EventDelegate.Execute(onChange);
        current = before;
    }
}
