// Stand-in for the UI toolkit plug-in (NGUI): plays the tweens of one group on a target (and its
// children), and runs onFinished once they have all finished.
using System.Collections.Generic;
using AnimationOrTween;
using UnityEngine;

public class UIPlayTween : MonoBehaviour
{
    public static UIPlayTween current;

    public GameObject tweenTarget;
    public int tweenGroup = 0;
    public Trigger trigger = Trigger.OnClick;
    public Direction playDirection = Direction.Forward;
    public bool resetOnPlay = false;
    public bool includeChildren = false;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    private int mActive;

    private void OnClick()
    {
        // Only a click starts a play in this stub; NGUI also plays on the other Trigger values,
        // such as hover, press or select.
        if (trigger == Trigger.OnClick && enabled) Play(true);
    }

    /// <summary>Plays the group's tweens forward (or reversed, for false) along playDirection.</summary>
    public void Play(bool forward)
    {
        GameObject go = tweenTarget != null ? tweenTarget : gameObject;
        if (!go.activeSelf) go.SetActive(true);
        UITweener[] tweens = includeChildren ? go.GetComponentsInChildren<UITweener>() : go.GetComponents<UITweener>();
        bool playForward = forward;
        if (playDirection == Direction.Reverse) playForward = !playForward;

        mActive = 0;
        foreach (UITweener tw in tweens)
            if (tw.tweenGroup == tweenGroup) ++mActive;
        foreach (UITweener tw in tweens)
        {
            if (tw.tweenGroup != tweenGroup) continue;
            if (playDirection == Direction.Toggle)
            {
                playForward = tw.direction != Direction.Forward;
            }
            if (resetOnPlay)
            {
                tw.Play(playForward);
                tw.ResetToBeginning();
            }
            else
            {
                tw.Play(playForward);
            }
            EventDelegate.Add(tw.onFinished, OnFinished, true);
        }
        if (mActive == 0) OnFinished();
    }

    private void OnFinished()
    {
        if (--mActive > 0) return;
        mActive = 0;
        current = this;
        EventDelegate.Execute(onFinished);
        current = null;
    }
}

/// <summary>Plays an engine animation clip on a target when clicked.</summary>
public class UIPlayAnimation : MonoBehaviour
{
    public Animation target;
    public string clipName;
    public Trigger trigger = Trigger.OnClick;
    public Direction playDirection = Direction.Forward;

    private void OnClick()
    {
        if (!enabled || trigger != Trigger.OnClick) return;
        Animation anim = target != null ? target : GetComponent<Animation>();
        if (anim == null) return;
        // playDirection is ignored here and the clip always plays forward, whereas NGUI's
        // UIPlayAnimation plays it in the chosen direction.
        if (string.IsNullOrEmpty(clipName)) anim.Play();
        else anim.Play(clipName);
    }
}
