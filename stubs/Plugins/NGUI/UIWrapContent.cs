// Stand-in for the UI toolkit plug-in (NGUI): lays its children out in a row or column of
// itemSize steps, in the order of their places along the scroll view's axis.
using System.Collections.Generic;
using UnityEngine;

public class UIWrapContent : MonoBehaviour
{
    public int itemSize = 100;

    private UIScrollView mScroll;
    private bool mHorizontal;
    private readonly List<Transform> mChildren = new List<Transform>();

    private void Start()
    {
        SortBasedOnScrollMovement();
    }

    /// <summary>Sorts the children by their place along the scroll axis and puts them itemSize apart.</summary>
    public void SortBasedOnScrollMovement()
    {
        if (mScroll == null) mScroll = NGUITools.FindInParents<UIScrollView>(gameObject);
        mHorizontal = mScroll == null || mScroll.movement == UIScrollView.Movement.Horizontal;
        mChildren.Clear();
        Transform t = transform;
        for (int i = 0; i < t.childCount; ++i)
        {
            Transform child = t.GetChild(i);
            if (child.gameObject.activeInHierarchy) mChildren.Add(child);
        }
        if (mHorizontal) mChildren.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
        else mChildren.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
        for (int i = 0; i < mChildren.Count; ++i)
        {
            Transform child = mChildren[i];
            child.localPosition = mHorizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
        }
    }
}
