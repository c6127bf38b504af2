// Stand-in for the UI toolkit plug-in (NGUI): shows a label's text a few characters at a time,
// then runs onFinished.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class TypewriterEffect : MonoBehaviour
{
    public static TypewriterEffect current;

    public int charsPerSecond = 20;
    public float delayOnPeriod = 0f;
    public float delayOnNewLine = 0f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    private UILabel mLabel;
    private string mFullText = "";
    private int mCurrentOffset;
    private float mNextChar;
    private bool mActive;
    private float mTime;

    public bool isActive => mActive;

    private void OnEnable()
    {
        ResetToBeginning();
    }

    /// <summary>Takes the label's text as the full text and starts showing it from nothing.</summary>
    public void ResetToBeginning()
    {
        if (mLabel == null) mLabel = GetComponent<UILabel>();
        mFullText = mLabel != null ? mLabel.text : "";
        mCurrentOffset = 0;
        mTime = 0f;
        mNextChar = 0f;
        mActive = true;
        if (mLabel != null) mLabel.text = "";
    }

    /// <summary>Shows the whole text at once and runs onFinished.</summary>
    public void Finish()
    {
        if (!mActive) return;
        mActive = false;
        mCurrentOffset = mFullText.Length;
        if (mLabel != null) mLabel.text = mFullText;
        current = this;
        EventDelegate.Execute(onFinished);
        current = null;
    }

    private void Update()
    {
        if (!mActive) return;
        mTime += RealTime.deltaTime;
        while (mCurrentOffset < mFullText.Length && mNextChar <= mTime)
        {
            // An inline symbol such as [ff0000] appears whole.
            if (mFullText[mCurrentOffset] == '[')
            {
                int end = mFullText.IndexOf(']', mCurrentOffset);
                if (end > mCurrentOffset && NGUIText.StripSymbols(mFullText.Substring(mCurrentOffset, end - mCurrentOffset + 1)).Length == 0)
                {
                    mCurrentOffset = end + 1;
                    continue;
                }
            }
            char c = mFullText[mCurrentOffset++];
            float delay = 1f / Mathf.Max(1, charsPerSecond);
            if (c == '\n') delay += delayOnNewLine;
            else if (c == '.' || c == '!' || c == '?' || c == '\u3002') delay += delayOnPeriod;
            mNextChar += delay;
        }
        if (mLabel != null) mLabel.text = mFullText.Substring(0, mCurrentOffset);
        if (mCurrentOffset >= mFullText.Length) Finish();
    }
}
