// Stand-in for the UI toolkit plug-in (NGUI): lays its children out in cells of cellWidth by
// cellHeight, maxPerLine to a line, then lines them up on the grid's pivot.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public delegate void OnReposition();

    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public enum Sorting
    {
        None,
        Alphabetic,
        Horizontal,
        Vertical,
        Custom,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool animateSmoothly = false;
    public bool hideInactive = true;
    public OnReposition onReposition;
    public BetterList<Transform>.CompareFunc onCustomSort;

    /// <summary>Set to lay the children out at the next frame.</summary>
    public bool repositionNow = false;

    /// <summary>The children that take a cell, in the grid's sorting order.</summary>
    public BetterList<Transform> GetChildList()
    {
        Transform t = transform;
        BetterList<Transform> list = new BetterList<Transform>();
        for (int i = 0; i < t.childCount; ++i)
        {
            Transform child = t.GetChild(i);
            if (!hideInactive || (child && child.gameObject.activeSelf)) list.Add(child);
        }
        if (sorting == Sorting.Alphabetic) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        else if (sorting == Sorting.Horizontal) list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
        else if (sorting == Sorting.Vertical) list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
        else if (sorting == Sorting.Custom && onCustomSort != null) list.Sort(onCustomSort);
        return list;
    }

    /// <summary>Makes trans a child of the grid and lays the children out again.</summary>
    public void AddChild(Transform trans) => AddChild(trans, true);

    public void AddChild(Transform trans, bool sort)
    {
        if (trans == null) return;
        trans.parent = transform;
        Reposition();
    }

    /// <summary>Makes trans the grid's child at the given place and lays the children out again.</summary>
    public void AddChild(Transform trans, int index)
    {
        if (trans == null) return;
        trans.parent = transform;
        trans.SetSiblingIndex(index);
        Reposition();
    }

    private void Start()
    {
        // The first layout puts the children in place at once, without springs.
        bool smooth = animateSmoothly;
        animateSmoothly = false;
        Reposition();
        animateSmoothly = smooth;
    }

    private void Update()
    {
        if (repositionNow) Reposition();
    }

    /// <summary>Puts every child in its cell and runs onReposition.</summary>
    public void Reposition()
    {
        repositionNow = false;
        BetterList<Transform> list = GetChildList();
        int x = 0, y = 0, maxX = 0, maxY = 0;
        Vector3[] places = new Vector3[list.size];
        for (int i = 0; i < list.size; ++i)
        {
            Transform t = list[i];
            float depth = t.localPosition.z;
            places[i] = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, depth)
                : new Vector3(cellWidth * y, -cellHeight * x, depth);
            maxX = Mathf.Max(maxX, x);
            maxY = Mathf.Max(maxY, y);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }

        // The block of cells is moved so that the grid's pivot is at the block's pivot.
        Vector2 po = NGUIMath.GetPivotOffset(pivot);
        float fx, fy;
        if (arrangement == Arrangement.Horizontal)
        {
            fx = Mathf.Lerp(0f, maxX * cellWidth, po.x);
            fy = Mathf.Lerp(-maxY * cellHeight, 0f, po.y);
        }
        else
        {
            fx = Mathf.Lerp(0f, maxY * cellWidth, po.x);
            fy = Mathf.Lerp(-maxX * cellHeight, 0f, po.y);
        }
        for (int i = 0; i < list.size; ++i)
        {
            Vector3 pos = new Vector3(places[i].x - fx, places[i].y - fy, places[i].z);
            if (animateSmoothly) SpringPosition.Begin(list[i].gameObject, pos, 15f);
            else list[i].localPosition = pos;
        }
        if (onReposition != null) onReposition();
    }
}
