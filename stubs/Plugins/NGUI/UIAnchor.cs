// Stand-in for the UI toolkit plug-in (NGUI): keeps its object at one side or corner of a
// container widget.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
    public enum Side
    {
        BottomLeft,
        Left,
        TopLeft,
        Top,
        TopRight,
        Right,
        BottomRight,
        Bottom,
        Center,
    }

    public GameObject container = null;
    public Side side = Side.Center;
    public bool runOnlyOnce = true;
    public Vector2 relativeOffset = Vector2.zero;
    public Vector2 pixelOffset = Vector2.zero;

    private void Update()
    {
        // With no container this stub leaves the object where it is, whereas NGUI anchors it to
        // the camera's screen rectangle.
        if (container == null) return;
        UIRect rect = container.GetComponent<UIRect>();
        if (rect == null) return;
        Vector3[] c = rect.worldCorners;
        float fx = 0.5f, fy = 0.5f;
        if (side == Side.BottomLeft || side == Side.Left || side == Side.TopLeft) fx = 0f;
        else if (side == Side.BottomRight || side == Side.Right || side == Side.TopRight) fx = 1f;
        if (side == Side.BottomLeft || side == Side.Bottom || side == Side.BottomRight) fy = 0f;
        else if (side == Side.TopLeft || side == Side.Top || side == Side.TopRight) fy = 1f;
        fx += relativeOffset.x;
        fy += relativeOffset.y;
        Vector3 pos = new Vector3(Mathf.Lerp(c[0].x, c[2].x, fx), Mathf.Lerp(c[0].y, c[2].y, fy), transform.position.z);
        Transform parent = transform.parent;
        if (parent != null)
        {
            Vector3 local = parent.InverseTransformPoint(pos);
            local.x += pixelOffset.x;
            local.y += pixelOffset.y;
            transform.localPosition = local;
        }
        else
        {
            transform.position = pos;
        }
        if (runOnlyOnce) enabled = false;
    }
}
