// Stand-in for the UI toolkit plug-in (NGUI): the root of a UI tree. It works out the virtual
// screen height and scales itself so that that height fills the camera's view.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    public enum Scaling
    {
        Flexible,
        Constrained,
        ConstrainedOnMobiles,
    }

    public static List<UIRoot> list = new List<UIRoot>();

    public Scaling scalingStyle = Scaling.Flexible;
    public int manualWidth = 1280;
    public int manualHeight = 720;
    public int minimumHeight = 320;
    public int maximumHeight = 1536;
    public bool fitWidth = false;
    public bool fitHeight = true;
    public bool adjustByDPI = false;

    /// <summary>The height of the screen in virtual pixels.</summary>
    public int activeHeight
    {
        get
        {
            if (scalingStyle == Scaling.Flexible)
            {
                int h = Screen.height;
                if (h < minimumHeight) return minimumHeight;
                if (h > maximumHeight) return maximumHeight;
                return h;
            }
            if (fitWidth && !fitHeight && Screen.width > 0 && manualWidth > 0)
                return Mathf.RoundToInt(manualWidth * (float)Screen.height / Screen.width);
            return manualHeight;
        }
    }

    protected virtual void OnEnable()
    {
        if (!list.Contains(this)) list.Add(this);
    }

    protected virtual void OnDisable()
    {
        list.Remove(this);
    }

    protected virtual void Start()
    {
        UpdateScale();
    }

    private void Update()
    {
        UpdateScale();
    }

    /// <summary>Scales the root so that activeHeight virtual pixels span two world units.</summary>
    private void UpdateScale()
    {
        int h = activeHeight;
        if (h <= 0) return;
        float size = 2f / h;
        Transform t = transform;
        Vector3 ls = t.localScale;
        if (Mathf.Abs(ls.x - size) > float.Epsilon || Mathf.Abs(ls.y - size) > float.Epsilon || Mathf.Abs(ls.z - size) > float.Epsilon)
            t.localScale = new Vector3(size, size, size);
    }
}
