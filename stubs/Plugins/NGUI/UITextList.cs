// Stand-in for the UI toolkit plug-in (NGUI): a label that keeps a history of paragraphs and shows
// them all, with a scroll value that says how far down the view is.
using System.Collections.Generic;
using UnityEngine;

public class UITextList : MonoBehaviour
{
    public UILabel textLabel;
    public UIProgressBar scrollBar;
    public int paragraphHistory = 100;

    private readonly List<string> mParagraphs = new List<string>();
    private float mScroll;

    /// <summary>How far down the text the view is, 0 (top) to 1.</summary>
    public float scrollValue
    {
        get { return mScroll; }
        set
        {
            mScroll = Mathf.Clamp01(value);
            if (scrollBar != null) scrollBar.value = mScroll;
        }
    }

    public void Clear()
    {
        mParagraphs.Clear();
        UpdateVisibleText();
    }

    /// <summary>Adds a paragraph at the bottom, dropping the oldest past paragraphHistory.</summary>
    public void Add(string text)
    {
        mParagraphs.Add(text ?? "");
        while (paragraphHistory > 0 && mParagraphs.Count > paragraphHistory) mParagraphs.RemoveAt(0);
        UpdateVisibleText();
    }

    private void UpdateVisibleText()
    {
        if (textLabel != null) textLabel.text = string.Join("\n", mParagraphs.ToArray());
    }
}
