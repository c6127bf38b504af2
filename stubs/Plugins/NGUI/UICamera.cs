// Stand-in for the UI toolkit plug-in (NGUI): the event system on a camera that turns touches into
// OnPress/OnClick/OnDrag messages. With no input device here it keeps the event state that the
// game reads, and the list of UI cameras.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    /// <summary>One finger or mouse button: where it is, how far it moved, and what it is over.</summary>
    public class MouseOrTouch
    {
        public Vector2 pos;
        public Vector2 lastPos;
        public Vector2 delta;
        public GameObject current;
        public GameObject pressed;
    }

    private static readonly List<UICamera> mList = new List<UICamera>();

    public static MouseOrTouch currentTouch;
    public static Camera currentCamera;
    public static RaycastHit lastHit;
    public static Vector2 lastTouchPosition;
    public static GameObject selectedObject;
    public static int touchCount;

    public LayerMask eventReceiverMask = -1;
    public bool allowMultiTouch = true;

    /// <summary>Whether a touch guard may turn this camera's input off.</summary>
    public bool IsGuardable = true;

    /// <summary>Every UI camera in the scene, on or off.</summary>
    public static UICamera[] AllUICameraList => mList.ToArray();

    /// <summary>Whether a finger is held down on the object.</summary>
    public static bool IsPressed(GameObject go)
    {
        return go != null && currentTouch != null && currentTouch.pressed == go;
    }

    private void Awake()
    {
        if (!mList.Contains(this)) mList.Add(this);
    }

    private void OnDestroy()
    {
        mList.Remove(this);
    }
}
