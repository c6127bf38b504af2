// Stand-in for the UI toolkit plug-in (NGUI): springs the scroll view so that a child of this
// object sits at the centre of the window.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
    public float springStrength = 8f;
    public SpringPanel.OnFinished onFinished;

    private UIScrollView mScrollView;
    private GameObject mCenteredObject;

    public GameObject centeredObject => mCenteredObject;

    private void OnEnable()
    {
        if (mScrollView == null) mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
    }

    /// <summary>Centres on the child nearest to the window's centre.</summary>
    public void Recenter()
    {
        if (mScrollView == null) mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
        if (mScrollView == null) return;
        Vector3 center = WindowCenter();
        Transform closest = null;
        float best = float.MaxValue;
        Transform t = transform;
        for (int i = 0; i < t.childCount; ++i)
        {
            Transform child = t.GetChild(i);
            if (!child.gameObject.activeInHierarchy) continue;
            Vector3 d = child.position - center;
            float sq = d.x * d.x + d.y * d.y + d.z * d.z;
            if (sq < best)
            {
                best = sq;
                closest = child;
            }
        }
        CenterOn(closest);
    }

    /// <summary>Springs the panel until target is at the window's centre.</summary>
    public void CenterOn(Transform target)
    {
        if (mScrollView == null) mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
        if (mScrollView == null || target == null) return;
        mCenteredObject = target.gameObject;
        Transform panelTrans = mScrollView.panel.transform;
        Vector3 cp = panelTrans.InverseTransformPoint(target.position);
        Vector3 cc = panelTrans.InverseTransformPoint(WindowCenter());
        Vector3 offset = cp - cc;
        if (!mScrollView.canMoveHorizontally) offset.x = 0f;
        if (!mScrollView.canMoveVertically) offset.y = 0f;
        offset.z = 0f;
        SpringPanel.Begin(mScrollView.panel.gameObject, panelTrans.localPosition - offset, springStrength).onFinished = onFinished;
    }

    private Vector3 WindowCenter()
    {
        Vector3[] corners = mScrollView.panel.worldCorners;
        return (corners[0] + corners[2]) * 0.5f;
    }
}
