// Stand-in for the UI toolkit plug-in (NGUI): fields that an engine animation drives, copied each
// frame to the widget or panel on the same object.
using UnityEngine;

/// <summary>Copies alpha to the widget or panel on the same object.</summary>
public class AnimatedAlpha : MonoBehaviour
{
    public float alpha = 1f;

    private UIWidget mWidget;
    private UIPanel mPanel;

    private void OnEnable()
    {
        mWidget = GetComponent<UIWidget>();
        mPanel = GetComponent<UIPanel>();
        LateUpdate();
    }

    private void LateUpdate()
    {
        if (mWidget != null) mWidget.alpha = alpha;
        if (mPanel != null) mPanel.alpha = alpha;
    }
}

/// <summary>Copies color to the widget on the same object.</summary>
public class AnimatedColor : MonoBehaviour
{
    public Color color = new Color(1f, 1f, 1f, 1f);

    private UIWidget mWidget;

    private void OnEnable()
    {
        mWidget = GetComponent<UIWidget>();
        LateUpdate();
    }

    private void LateUpdate()
    {
        if (mWidget != null) mWidget.color = color;
    }
}
