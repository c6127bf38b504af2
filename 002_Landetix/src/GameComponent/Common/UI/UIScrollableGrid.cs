/*
 * Runs a virtualized NGUI scroll grid: a list of contents is laid out by an arrangement rule, but
 * only the cells inside the panel's clip region are bound to a small pool of prefab instances.
 * Each Update works out the visible line and row range from the panel clip offset and the grid's
 * drawing rect. It rebuilds toShowContents, detaches pooled objects whose content has left view
 * (or all of them after forceReplace), and binds free pooled objects to contents that have just
 * become visible. Contents that carry their own OriginalContent are positioned directly instead of
 * being pooled. Insert and remove coroutines slide the neighbouring cells, and MoveContentOfIndex
 * chains clip-out, remove, scroll, insert and a tween. A dummy TopLeft widget sized to the whole
 * grid gives the scroll view its draggable area.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Landetix;
using Landetix.GameComponent;
using Landetix.GameComponent.Common.UI;
using System.Linq;

namespace Landetix.GameComponent.Common.UI
{
  /// <summary>
  /// Awake must run before any other member is used, because it creates the pools, the maps and
  /// arrangementRule; itemsLimit must be non-zero.
  /// </summary>
  public class UIScrollableGrid : GameBehaviour
  {
    #region Type definition

    /*
     * Arrangement
     * 
     *  example: itemLimit = 3
     * 
     *  Vertical      Horizontal 
     *   1  4  7        1  2  3
     *   2  5  .        4  5  6      
     *   3  6  .        7
     * 
     * */
    public enum Arrangement
    {
      /// <summary>
      /// "Line" is always the vertical cell index (y) and "Row" the horizontal one (x), as
      /// GetAppropriatePosition shows; Horizontal fills a line of itemsLimit cells before wrapping
      /// down, and Vertical fills a column of itemsLimit cells before moving right.
      /// </summary>
      Horizontal,
      Vertical,
    }

    // Virtual gird content
    struct GridContent
    {
      /// <summary>
      /// Line and Row are the cell coordinates, and ContentIndex is the position in contents at the
      /// time Update built this entry.
      /// </summary>
      public int Line { get; set; }
      public int Row { get; set; }
      public int ContentIndex { get; set; }
      public IScrollableGridContent Content { get; set; }
    }

    /// <summary>
    /// Tracks one insert animation; InsertContentRoutine advances State, and Update reads it to
    /// stop placing OriginalContent objects while the neighbours slide.
    /// </summary>
    class InsertContentData
    {
      public enum StateType
      {
        /// <summary>
        /// Initialized is set by InsertContent, Inserting while the list and bindings change,
        /// Sliding while the neighbours tween, and Completed just before OnCompleted runs.
        /// </summary>
        Initialized,
        Inserting,
        Sliding,
        Completed,
      }

      public StateType State { get; set; }

      public int ContentIndex { get; set;}
      public IScrollableGridContent Content { get; set;}
      public float SlideDuration { get; set; }
      /// <summary>
      /// Seconds to wait after the slides end before the inserted cell's alpha goes back to 1; zero
      /// or a negative value skips the wait.
      /// </summary>
      public float WaitBeforeShowContent { get; set; }
      public Action OnCompleted { get; set; }
    }

    /// <summary>
    /// Tracks one remove animation; unlike insertion, the neighbours slide first and the list
    /// changes only after that.
    /// </summary>
    class RemoveContentData
    {
      public enum StateType
      {
        Initialized,
        Sliding,
        Removing,
        Completed,
      }

      public StateType State { get; set; }

      public int ContentIndex { get; set; }
      public float SlideDuration { get; set; }
      public Action OnCompleted { get; set; }
    }

    /// <summary>
    /// Every field is optional and a null field is skipped. The "delay" and "time" entries of
    /// MoveTweenOption are unboxed with a float cast, so they must be boxed floats. Its "position"
    /// and "oncomplete" entries are overwritten in place by ClipOutAndInsertRoutine.
    /// </summary>
    public class MoveContentOption
    {
      public System.Collections.Hashtable ScrollTweenOption;
      public System.Collections.Hashtable MoveTweenOption;
      public GameObject ClipParentGameObject;
      public float SlideDuration;
      /// <summary>
      /// Each creator gets the clipped-out copy and its content, and ClipOutAndInsertRoutine yields
      /// on the returned routine at a fixed stage: after clip-out, after the scroll to the
      /// destination, and after the move tween.
      /// </summary>
      public Func<GameObject, IScrollableGridContent, IEnumerator> OnClippedOutRoutineCreator;
      public Func<GameObject, IScrollableGridContent, IEnumerator> OnScrollCompletedRoutineCreator;
      public Func<GameObject, IScrollableGridContent, IEnumerator> OnInsertRoutineCreator;
      public Action<GameObject, IScrollableGridContent> OnCompleted;
    }

    // arrangement rule
    interface IArrangement
    {
      int Lines { get; }
      int Rows { get; }
      int Items { get; set; }
      int ItemsLimit { get; set; }

      /// <summary>
      /// Returns null for a cell outside the grid or for a cell past the last item in an incomplete
      /// final line or column.
      /// </summary>
      int? GetContentIndexOf(int line, int row);
    }

    abstract class ArrangementBase : IArrangement
    {
      public int Items { get; set; }
      public int ItemsLimit { get; set; }

      public abstract int Lines { get; }
      public abstract int Rows { get; }
      public abstract int? GetContentIndexOf(int line, int row);

      protected ArrangementBase()
      {}
    }

    class VerticalArrangement : ArrangementBase
    {
      public VerticalArrangement()
      {}

      public override int Lines
      {
        get
        {
          // The count caps the number of lines, so 2 items with a limit of 5 give 2 lines, not 5.
          return Mathf.Min(ItemsLimit, Items);
        }
      }

      public override int Rows
      {
        get
        {
          // Ceiling division: 7 items with a limit of 3 give 2 + 1 = 3 columns, while 6 items give
          // exactly 2; Awake keeps ItemsLimit non-zero.
          int row = Items / ItemsLimit;
          row += (Items % ItemsLimit == 0) ? 0 : 1;
          return row;
        }
      }

      public override int? GetContentIndexOf (int line, int row)
      {
        int contentIndex = row * ItemsLimit + line;

        if (line < 0 || Lines <= line || row < 0 || Rows <= row || Items <= contentIndex)
        {
          return null;
        }

        return contentIndex;
      }
    }

    /// <summary>
    /// Mirror of VerticalArrangement: each line holds ItemsLimit cells left to right, and the
    /// number of lines is the ceiling of Items over ItemsLimit.
    /// </summary>
    class HorizontalArrangement : ArrangementBase
    {
      public HorizontalArrangement()
      {}

      public override int Lines
      {
        get
        {
          int row = Items / ItemsLimit;
          row += (Items % ItemsLimit == 0) ? 0 : 1;
          return row;
        }
      }

      public override int Rows
      {
        get
        {
          return Mathf.Min(ItemsLimit, Items);
        }
      }

      public override int? GetContentIndexOf (int line, int row)
      {
        int contentIndex = line * ItemsLimit + row;

        if (line < 0 || Lines <= line || row < 0 || Rows <= row || Items <= contentIndex)
        {
          return null;
        }

        return contentIndex;
      }
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Forwards subscribers straight to the scroll view's onDragFinished delegate field by reading
    /// it, combining and writing it back, so uiScrollView must already be resolved.
    /// </summary>
    public event UIScrollView.OnDragFinished onDragFinished
    {
      add
      {
        UIScrollView.OnDragFinished callback = uiScrollView.onDragFinished;
        callback += value;
        uiScrollView.onDragFinished = callback;
      }

      remove
      {
        UIScrollView.OnDragFinished callback = uiScrollView.onDragFinished;
        callback -= value;
        uiScrollView.onDragFinished = callback;
      }
    }

    /// <summary>
    /// Starts with an empty handler so that raising it never needs a null check; it is raised from
    /// SetContents after the layout is resized.
    /// </summary>
    public event Action onReposition = () => { };

    public int ItemsLimit
    {
      get { return itemsLimit; }
    }

    public GameObject ContentPrefab
    {
      get { return contentPrefab; }
      set { contentPrefab = value; }
    }

    /// <summary>
    /// The horizontal margin added to the scroll area (scrollMargin.x).
    /// </summary>
    public float PaddingX
    {
      get { return scrollMargin.x; }
      set { scrollMargin.x = value; }
    }

    /// <summary>
    /// Used by the parameterless Sort; if it is null, that Sort does nothing.
    /// </summary>
    public IComparer<IScrollableGridContent> Comparer { get; set; }

    /// <summary>
    /// Set by the deck editor's character list, which wires its own focus button; nothing shows
    /// the grid reading it, so it does not.
    /// </summary>
    public bool UseFocusButton { get; set; }

    /// <summary>
    /// Set by the enhancement base select scene; nothing tells what edit mode changes, so the grid
    /// does not read it.
    /// </summary>
    public bool IsEditMode { get; set; }

    /// <summary>
    /// The getter hands out the live list; the setter acts only when a different list instance is
    /// assigned, so after changing the same list in place, UpdateContentsImmediately is needed
    /// instead.
    /// </summary>
    public List<IScrollableGridContent> Contents
    {
      get { return contents; }
      set
      {
        if (!object.ReferenceEquals(contents, value))
        {
          SetContents(value);
        }
      }
    }

    public int CellWidth
    {
      get { return cellWidth; }
    }

    public int CellHeight
    {
      get { return cellHeight; }
    }

    /// <summary>
    /// A copy of the contents that were visible at the last Update, so callers can change it
    /// without touching the internal map.
    /// </summary>
    public IList<IScrollableGridContent> ShownContents
    {
      get { return new List<IScrollableGridContent>(toShowContents.Keys); }
    }

    #endregion

    #region Private Variables

    /// <summary>
    /// The panel whose clip region and clip offset decide which cells are visible; Awake finds one
    /// in the parents if none is serialized.
    /// </summary>
    [SerializeField]
    UIPanel uiPanel;

    [SerializeField]
    UIScrollView uiScrollView;

    /// <summary>
    /// Cell width and cellHeight are the pixel size of one cell and are divisors in Update and
    /// PrepareContentGameObjectBuffer, so both must be non-zero.
    /// </summary>
    [SerializeField]
    int cellWidth;

    [SerializeField]
    int cellHeight;

    /// <summary>
    /// Pivot of the whole grid relative to this transform; Start turns it into offset, and
    /// GetAppropriatePosition uses it to find the grid's top-left corner.
    /// </summary>
    [SerializeField]
    UIWidget.Pivot pivot;

    [SerializeField]
    Arrangement arrangement;

    /// <summary>
    /// Items per line in Horizontal or per column in Vertical; Awake copies it into arrangementRule
    /// and throws if it is 0.
    /// </summary>
    [SerializeField]
    int itemsLimit = 5;

    [SerializeField]
    GameObject contentPrefab;

    /// <summary>
    /// Pivot of each content widget; GetDrawingRect shifts the rect by this fraction of a cell.
    /// </summary>
    [SerializeField]
    UIWidget.Pivot contentPivot = UIWidget.Pivot.Center;

    // In case that to move the scrolling area
    [SerializeField]
    Vector2 scrollMargin;

    /// <summary>
    /// The scroll bars are handed to the scroll view one frame after SetContents, and only where
    /// the scroll view has none of its own.
    /// </summary>
    [SerializeField]
    UIScrollBar horizontalScrollBar;

    [SerializeField]
    UIScrollBar verticalScrollbar;

    /// <summary>
    /// Chosen in Awake from arrangement; UpdateContents keeps its Items equal to contents.Count.
    /// </summary>
    IArrangement arrangementRule;

    // Common variables
    UIWidget dummyScrollWidget;

    // Object-Pool
    IList<GameObject> contentGameObjects;
    /// <summary>
    /// gameObjectsContentMap and contentGameObjectsMap are inverse maps of the pooled objects that
    /// are currently bound; a pooled object that is absent from gameObjectsContentMap is free for
    /// reuse.
    /// </summary>
    IDictionary<GameObject, IScrollableGridContent> gameObjectsContentMap;
    IDictionary<IScrollableGridContent, GameObject> contentGameObjectsMap;
    /// <summary>
    /// Reused buffer, so Update never changes contentGameObjectsMap while it enumerates it.
    /// </summary>
    IList<IScrollableGridContent> removeList;

    // Context
    List<IScrollableGridContent> contents;

    /// <summary>
    /// Normalized pivot offsets from NGUIMath.GetPivotOffset; they stay at zero until Start runs,
    /// so any GetDrawingRect call before Start ignores both pivots.
    /// </summary>
    Vector2 offset;
    Vector2 contentOffset;

    /// <summary>
    /// Rebuilt from scratch every Update and holds only the contents whose cells are visible.
    /// </summary>
    IDictionary<IScrollableGridContent, GridContent> toShowContents;

    /// <summary>
    /// When set, the next Update detaches every bound content. A content that stays visible but
    /// moves to another cell, for example after Sort, is then repositioned, because a position is
    /// set only when an object is attached.
    /// </summary>
    bool forceReplace;
    /// <summary>
    /// False until the first Update or after UpdateBaseClipRegion, and then ResetBaseClipRegion
    /// runs once.
    /// </summary>
    bool baseClipRegionSet;

    /// <summary>
    /// Non-null while the matching routine runs; InsertContent and RemoveContent refuse to start
    /// while it is set, and ClipOutAndInsertRoutine waits for it to clear.
    /// </summary>
    InsertContentData currentInsertContent;
    RemoveContentData currentRemoveContent;

    #endregion

    #region Impl MonoBehaviour Methods

    void Awake()
    {
      // A zero limit would divide by zero in the arrangement rules and in
      // PrepareContentGameObjectBuffer.
      if (itemsLimit == 0)
      {
        throw new Exception("itemsLimit should be specified!");
      }

      if (uiPanel == null)
      {
        uiPanel = GetComponentInParent<UIPanel>();
      }

      if (uiScrollView == null)
      {
        uiScrollView = GetComponentInParent<UIScrollView>();
      }

      InitializeDummyScrollGameObject();

      contentGameObjects = new List<GameObject>();
      gameObjectsContentMap = new Dictionary<GameObject, IScrollableGridContent>();
      contentGameObjectsMap = new Dictionary<IScrollableGridContent, GameObject>();

      toShowContents = new Dictionary<IScrollableGridContent, GridContent>(256);
      removeList = new List<IScrollableGridContent>();

      switch (arrangement)
      {
        case Arrangement.Horizontal:
          arrangementRule = new HorizontalArrangement(); 
          break;

        case Arrangement.Vertical:
          arrangementRule = new VerticalArrangement();
          break;

        default:
          // Reached only if the serialized enum holds a value outside the two declared members.
          throw new Exception("Impossible!");
      }

      arrangementRule.ItemsLimit = itemsLimit;
      // Items becomes 0 when there are no contents; UpdateContents refreshes it whenever contents
      // change.
      arrangementRule.Items = (Contents != null) ? Contents.Count : 0;
    }

    void Start()
    {
      offset = NGUIMath.GetPivotOffset(pivot);
      contentOffset = NGUIMath.GetPivotOffset(contentPivot);
    }

    void Update()
    {
      // Runs once on the first frame and again after each UpdateBaseClipRegion call.
      if (!baseClipRegionSet)
      {
        ResetBaseClipRegion();
        baseClipRegionSet = true;
      }

      Vector2 clipOffset = uiPanel.clipOffset;
      int firstDrawingLine = 0;
      int lastDrawingLine = 0;
      int firstDrawingRow = 0;
      int lastDrawingRow = 0;

      Rect gridDrawingRect = GetDrawingRect();

      // The y terms are negated because NGUI y grows upward while lines grow downward, and one
      // extra line above the view is kept. Example: cellHeight 100, clipOffset.y -250, rect.y 0
      // and panel height 400 give firstLine max(0, 2-1) = 1 and lastLine (400+250)/100 = 6.
      firstDrawingLine = Mathf.Max(0, (int)((-clipOffset.y + gridDrawingRect.y) / cellHeight) - 1);
      lastDrawingLine = (int)((uiPanel.height - clipOffset.y + gridDrawingRect.y) / cellHeight);
      // The row range is not clamped, so it can be negative or beyond the grid; GetContentIndexOf
      // rejects every such cell. With cellWidth 100, clipOffset.x 0, rect.x 0 and width 300, rows
      // 0 to 3 are scanned.
      firstDrawingRow = (int)((clipOffset.x - gridDrawingRect.x) / cellWidth);
      lastDrawingRow = (int)((uiPanel.width + clipOffset.x - gridDrawingRect.x) / cellWidth);

      toShowContents.Clear();
      for (int lineIndex = firstDrawingLine; lineIndex <= lastDrawingLine; ++lineIndex)
      {
        for (int rowIndex = firstDrawingRow; rowIndex <= lastDrawingRow; ++rowIndex)
        {
          var arrangementContentIndex = arrangementRule.GetContentIndexOf(lineIndex, rowIndex);
          if (!arrangementContentIndex.HasValue)
          {
            continue;
          }

          // This relies on arrangementRule.Items matching contents.Count, which UpdateContents
          // keeps in step.
          var content = contents[arrangementContentIndex.Value];
          toShowContents[content] = new GridContent
          {
            Line = lineIndex,
            Row = rowIndex,
            ContentIndex = arrangementContentIndex.Value,
            Content = content,
          };
        }
      }

      removeList.Clear();

      // After a forced replace, every binding is dropped and rebuilt at the new cells; otherwise
      // only contents that have scrolled out are released.
      if (forceReplace)
      {
        foreach (var content in contentGameObjectsMap.Keys)
        {
          removeList.Add(content);
        }

        forceReplace = false;
      }
      else
      {
        foreach (var content in contentGameObjectsMap.Keys)
        {
          if (!toShowContents.ContainsKey(content))
          {
            removeList.Add(content);
          }
        }
      }

      // Detaching happens after collection because DetachContentFromGameObject removes entries
      // from contentGameObjectsMap.
      foreach (var content in removeList)
      {
        DetachContentFromGameObject(contentGameObjectsMap[content]);
      }

      // Contents that are already bound keep their object and position; only newly visible ones
      // get a pooled object.
      foreach (var gridContent in toShowContents.Values)
      {
        if (!contentGameObjectsMap.ContainsKey(gridContent.Content))
        {
          // OriginalContent objects never enter contentGameObjectsMap, so this branch runs for
          // them every frame, resetting position and alpha whenever no slide is running.
          if (gridContent.Content.HasOriginalContent)
          {
            // While an insert or remove animation slides, it owns the position and alpha.
            if ((currentInsertContent != null && currentInsertContent.State == InsertContentData.StateType.Sliding)
              || (currentRemoveContent != null && currentRemoveContent.State == RemoveContentData.StateType.Sliding))
            {
              continue;
            }

            GameObject originalContentGO = gridContent.Content.OriginalContent;
            originalContentGO.transform.localPosition = GetAppropriatePosition(gridContent.Line, gridContent.Row); 

            UIWidget widget = originalContentGO.GetComponent<UIWidget>();
            widget.alpha = 1.0f;
            widget.MakePixelPerfect();
          }
          else
          {
            // The pool is sized from the clip region by PrepareContentGameObjectBuffer, so more
            // visible cells than pooled objects makes this throw.
            GameObject empty = GetUnusedContentGameObject();
            if (empty == null)
            {
              throw new Exception("No available game object buffer!");
            }

            AttachContentToGameObject(empty, gridContent.Content);

            empty.transform.localPosition = GetAppropriatePosition(gridContent.Line, gridContent.Row);
            empty.GetComponent<UIWidget>().MakePixelPerfect();
          }
        }
      }
    }

    // Returns point of the center of a cell of the pivot
    Vector3 GetAppropriatePosition(int line, int row)
    {
      int baseTopLeftX = 0, baseTopLeftY = 0;

      switch (pivot)
      {
        case UIWidget.Pivot.BottomLeft:
          baseTopLeftX = 0;
          baseTopLeftY = cellHeight * arrangementRule.Lines;
          break;

        case UIWidget.Pivot.Left:
          baseTopLeftX = 0;
          baseTopLeftY = (cellHeight * arrangementRule.Lines) / 2;
          break;

        case UIWidget.Pivot.TopLeft:
          baseTopLeftX = 0;
          baseTopLeftY = 0;
          break;

        case UIWidget.Pivot.Bottom:
          baseTopLeftX = -(cellWidth * arrangementRule.Rows) / 2;
          baseTopLeftY = cellHeight * arrangementRule.Lines;
          break;

        case UIWidget.Pivot.Center:
          baseTopLeftX = -(cellWidth * arrangementRule.Rows) / 2;
          baseTopLeftY = (cellHeight * arrangementRule.Lines) / 2;
          break;

        case UIWidget.Pivot.Top:
          baseTopLeftX = -(cellWidth * arrangementRule.Rows) / 2;
          baseTopLeftY = 0;
          break;

        case UIWidget.Pivot.BottomRight:
          baseTopLeftX = -cellWidth * arrangementRule.Rows;
          baseTopLeftY = cellHeight * arrangementRule.Lines;
          break;

        case UIWidget.Pivot.Right:
          baseTopLeftX = -cellWidth * arrangementRule.Rows;
          baseTopLeftY = (cellHeight * arrangementRule.Lines) / 2;
          break;

        case UIWidget.Pivot.TopRight:
          baseTopLeftX = -cellWidth * arrangementRule.Rows;
          baseTopLeftY = 0;
          break;

        default:
          throw new Exception("Impossible");
      }

      // Each row steps right by one cell width, and each line steps down by one cell height.
      baseTopLeftX += cellWidth * row;
      baseTopLeftY -= cellHeight * line;

      return new Vector3(baseTopLeftX, baseTopLeftY, 0.0f);
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Sorts the live list in place and sets forceReplace so that the next Update rebinds the
    /// visible cells at their new positions; the count is unchanged, so the layout size is not
    /// recomputed.
    /// </summary>
    public void Sort()
    {
      if (Contents != null && Comparer != null)
      {
        Contents.Sort(Comparer);
        forceReplace = true;
      }
    }

    public void Sort(Comparison<IScrollableGridContent> comp)
    {
      if (Contents != null && comp != null)
      {
        Contents.Sort(comp);
        forceReplace = true;
      }
    }

    /// <summary>
    /// Builds the pool of content instances ahead of the contents; with no contents yet it is
    /// sized from the clip region alone.
    /// </summary>
    public IEnumerator CreatePoolObjectControllers()
    {
      // The work is done synchronously on the first MoveNext, and the routine then ends. Before
      // Contents is set, the pool size is capped only by the clip region.
      PrepareContentGameObjectBuffer();
      yield break;
    }

    /// <summary>
    /// Syncs Items and the pool, forces a rebind and runs Update at once, so toShowContents and the
    /// bindings reflect the new list in the same frame; the insert and remove routines read cell
    /// positions right after this call.
    /// </summary>
    public void UpdateContentsImmediately()
    {
      UpdateContents();
      forceReplace = true;

      Update();
    }

    public void ResetPosition()
    {
      uiScrollView.ResetPosition();
    }

    /// <summary>
    /// ResetBaseClipRegion runs on the next Update.
    /// </summary>
    public void UpdateBaseClipRegion()
    {
      baseClipRegionSet = false;
    }

    public Vector2 GetDragAmountOfIndex(int index)
    {
      int itemsLimit = this.itemsLimit;
      int remainder = 0;
      int quotient = Math.DivRem(contents.Count, itemsLimit, out remainder);
      int lines = quotient + ((remainder == 0) ? 0 : 1);

      if (lines <= 1 || itemsLimit == 0)
      {
        return Vector2.zero;
      }
      
      int indexOfLine = index / itemsLimit;
      float amount = ((float)indexOfLine / (float)(lines - 1));

      Vector2 dragAmount = Vector2.zero;
      if (uiScrollView.canMoveHorizontally)
      {
        dragAmount.x = amount;
      }
      else if (uiScrollView.canMoveVertically)
      {
        dragAmount.y = amount;
      }

      return dragAmount;
    }

    /// <summary>
    /// Returns null when the index is out of range or when contents[index] has no bound pooled
    /// object, for example because it is off-screen or uses OriginalContent.
    /// </summary>
    public GameObject GetGameObjectAtIndex(int index, out IScrollableGridContent outContent)
    {
      if (index < 0 || contents.Count <= index)
      {
        outContent = null;
        return null;
      }

      var content = contents[index];
      var contentObject = GetGameObjectOfContent(content);

      if (contentObject == null)
      {
        outContent = null;
        return null;
      }

      outContent = content;
      return contentObject;
    }

    /// <summary>
    /// Succeeds only for a pooled object that is bound and was visible at the last Update; the
    /// index comes from that Update.
    /// </summary>
    public bool GetIndexOfGameObject(GameObject targetObject, out int Index)
    {
      if (gameObjectsContentMap.ContainsKey(targetObject))
      {
        IScrollableGridContent content = gameObjectsContentMap[targetObject];
        if (toShowContents.ContainsKey(content))
        {
          Index = toShowContents[content].ContentIndex;
          return true;
        }
      }

      Index = -1;
      return false;
    }

    public GameObject GetGameObjectOfContent(IScrollableGridContent content)
    {
      return contentGameObjectsMap.ContainsKey(content) ? contentGameObjectsMap[content] : null;
    }

    /// <summary>
    /// Finds the first matching content in list order, then its bound object; the result is null
    /// when nothing matches or the match is not bound.
    /// </summary>
    public GameObject GetGameObjectOfContent(Predicate<IScrollableGridContent> condition)
    {
      var content = contents.Find(condition);
      if (content != null)
      {
        return GetGameObjectOfContent(content);
      }

      return null;
    }

    /// <summary>
    /// The index is turned into a drag amount by GetDragAmountOfIndex, and the tween options and
    /// callback go unchanged to the scroll view.
    /// </summary>
    public void ScrollToIndex(int index, Hashtable tweenOption = null, Action callback = null)
    {
      Vector2 dragAmount = GetDragAmountOfIndex(index);
      uiScrollView.ScrollToDragAmount(dragAmount, tweenOption, callback);
    }

    /// <summary>
    /// Makes a fresh prefab instance under parentGO at the same world position and with the same
    /// name as the bound cell, and initializes it with the same content; the grid cell stays bound.
    /// Returns null when the cell is not bound. With remove, the content leaves the list and the
    /// grid rebinds at once.
    /// </summary>
    public GameObject ClipOut(int index, GameObject parentGO, out IScrollableGridContent outContent, bool remove = false)
    {
      IScrollableGridContent content;
      var contentObject = GetGameObjectAtIndex(index, out content);
      if (contentObject == null)
      {
        outContent = null;
        return null;
      }

      var clippedOutGO = NGUITools.AddChild(parentGO, contentPrefab);
      content.Initialize(clippedOutGO);

      clippedOutGO.transform.position = contentObject.transform.position;
      clippedOutGO.name = contentObject.name;

      if (remove)
      {
        contents.RemoveAt(index);
        UpdateContentsImmediately();
      }

      outContent = content;
      return clippedOutGO;
    }

    /// <summary>
    /// Fire-and-forget: the result arrives only through option.OnCompleted.
    /// </summary>
    public void MoveContentOfIndex(int srcIndex, int dstIndex, MoveContentOption option = null)
    {
      StartCoroutine(ClipOutAndInsertRoutine(srcIndex, dstIndex, option));
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Compares the total item count times one cell dimension with the final clip width (z) or
    /// height (w). For example, 8 items of width 100 give 800 &gt; 600, so the grid can scroll.
    /// </summary>
    bool CanScroll()
    {
      UIPanel panel = uiScrollView.GetComponent<UIPanel>();
      Vector4 region = panel.finalClipRegion;

      bool canScroll = false;

      if (uiScrollView.canMoveHorizontally)
      {
        canScroll = contents.Count * cellWidth > region.z;
      }
      else if (uiScrollView.canMoveVertically)
      {
        canScroll = contents.Count * cellHeight > region.w;
      }

      return canScroll;
    }

    /// <summary>
    /// Sequence: wait for any removal to end, jump to the source, clip out a copy, animate its
    /// removal, scroll to the destination, wait for any insert to end, insert with a delayed show,
    /// tween the copy onto the destination cell, wait for both, destroy the copy and report.
    /// </summary>
    IEnumerator ClipOutAndInsertRoutine(int srcIndex, int dstIndex, MoveContentOption option = null)
    {
      if (option == null)
      {
        option = new MoveContentOption();
      }

      // RemoveContent would refuse while another removal runs, so this waits first.
      while (currentRemoveContent != null)
      {
        yield return null;
      }

      Rect gridDrawingRect = GetDrawingRect();

      // Scroll contents beforehand clipping out a content.
      bool canScroll = CanScroll();
      if (canScroll)
      {
        Vector2 srcDragAmount = GetDragAmountOfIndex(srcIndex);
        // Jumping to the source makes its cell visible and bound, because ClipOut works only on a
        // bound cell.
        uiScrollView.SetDragAmount(srcDragAmount.x, srcDragAmount.y, false);
      }

      // Clip out content
      var clipParentGO = (option.ClipParentGameObject != null) ? option.ClipParentGameObject : uiScrollView.transform.parent.gameObject;

      IScrollableGridContent content;
      var clippedOutGO = ClipOut(srcIndex, clipParentGO, out content);

      // On failure, OnCompleted receives a null object and a null content.
      if (clippedOutGO == null)
      {
        if (option.OnCompleted != null)
        {
          option.OnCompleted(clippedOutGO, content);
        }

        yield break;
      }

      // Begin removing content
      bool removing = true;
      // No yield has run since the wait above, so currentRemoveContent is still null and this call
      // is accepted.
      RemoveContent(srcIndex, option.SlideDuration, () =>
      {
        removing = false;
      });

      // Confirm - Have done on removing transform
      if (option.OnClippedOutRoutineCreator != null)
      {
        var onClippedOutRoutine = option.OnClippedOutRoutineCreator(clippedOutGO, content);
        yield return StartCoroutine(onClippedOutRoutine);
      }

      // wait the content completely removed.
      while (removing)
      {
        yield return null;
      }

      // NOTE - With frames from routine to routine is necessary.
      //        may not contents scrolling right. 
      if (canScroll)
      {
        bool scrolling = true;
        ScrollToIndex(dstIndex, option.ScrollTweenOption, () =>
        {
          scrolling = false;
        });

        while (scrolling)
        {
          yield return null;
        }
      }

      // Attach the game object to finally moving content.
      while (currentInsertContent != null)
      {
        yield return null;
      }

      IScrollableGridContent contentInGrid = null;
      int contentCount = contents.Count;
      // The index is clamped to the count after removal, so a destination of 7 with 5 items left
      // inserts at the end, 5.
      if (contentCount < dstIndex)
      {
        dstIndex = contentCount;
      }

      System.Collections.Hashtable moveTweenOption = option.MoveTweenOption;
      // The inserted cell is shown when the move tween ends. With delay 0.2, time 0.5 and slide
      // 0.3, the wait is 0.4 s after the slides, ending at 0.7 s; a result of zero or less skips
      // the wait.
      float moveDelay = ((moveTweenOption != null && moveTweenOption.Contains("delay")) ? (float)moveTweenOption["delay"] : 0.0f);
      float moveTime = ((moveTweenOption != null && moveTweenOption.Contains("time")) ? (float)moveTweenOption["time"] : 0.0f);

      bool inserting = true;
      // InsertContentRoutine runs inside StartCoroutine up to its first yield, so contents already
      // holds the moved content at dstIndex and any pooled object bound to it is hidden at alpha
      // 0.
      InsertContent(dstIndex, content, option.SlideDuration, (moveDelay + moveTime) - option.SlideDuration, () =>
      {
        inserting = false;
      });

      if (option.OnScrollCompletedRoutineCreator != null)
      {
        var onScrollCompletedRoutine = option.OnScrollCompletedRoutineCreator(clippedOutGO, content);
        yield return StartCoroutine(onScrollCompletedRoutine);
      }

      // If the destination cell is not bound, or the list was empty, the copy tweens onto its own
      // position.
      Transform targetTransform = clippedOutGO.transform;
      if (contentCount != 0)
      {
        var goInGrid = GetGameObjectAtIndex(dstIndex, out contentInGrid);

        if (goInGrid != null)
        {
          targetTransform = goInGrid.transform;
        }
      }

      // Configure callbacks
      Action optionOnCompleteMove = null;

      // The caller's hashtable is changed in place. Its oncomplete is kept only if it is an
      // Action, which is chained after the internal completion flag.
      if (moveTweenOption != null)
      {
        if (moveTweenOption.ContainsKey("position"))
        {
          moveTweenOption.Remove("position");
        }

        if (moveTweenOption.ContainsKey("oncomplete"))
        {
          optionOnCompleteMove = (moveTweenOption["oncomplete"] as Action);
          moveTweenOption.Remove("oncomplete");
        }
      }
      else
      {
        moveTweenOption = new Hashtable();
      }

      bool moving = true;
      Action onCompleteMove = () =>
      {
        moving = false;

        if (optionOnCompleteMove != null)
        {
          optionOnCompleteMove();
        }
      };

      // The target is a world position, taken from the destination cell's transform.position.
      moveTweenOption["position"] = targetTransform.position;
      moveTweenOption["oncomplete"] = onCompleteMove;
      iTween.MoveTo(clippedOutGO, moveTweenOption);

      // wait moving the content completed. NOTE - User callbacks in moveTweenOption has not to be null.
      while (moving || inserting)
      {
        yield return null;
      }

      // Confirm - Have done on inserting transform should.
      if (option.OnInsertRoutineCreator != null)
      {
        var onInsertRoutine = option.OnInsertRoutineCreator(clippedOutGO, content);
        yield return StartCoroutine(onInsertRoutine);
      }

      // Dispose object
      Destroy(clippedOutGO);

      IScrollableGridContent insertedContent = null;
      // The reported object is whatever is bound at dstIndex now, which is null if that cell is
      // not visible.
      GameObject insertedGO = GetGameObjectAtIndex(dstIndex, out insertedContent);

      // Callback
      if (option.OnCompleted != null)
      {
        option.OnCompleted(insertedGO, insertedContent);
      }
    }

    /// <summary>
    /// Sets the panel clip region to the panel's own size with its top-left at the local origin,
    /// and sets clipOffset to the panel's top-left world corner in its parent's space, so the
    /// visible area keeps its place.
    /// </summary>
    void ResetBaseClipRegion()
    {
      Vector3[] corners = uiPanel.worldCorners;

      Vector3 originPoint = uiPanel.gameObject.transform.parent.InverseTransformPoint(corners[1]);
      float width = uiPanel.width;
      float height = uiPanel.height;

      uiPanel.baseClipRegion = new Vector4(width / 2.0f, -height / 2, width, height);
      uiPanel.clipOffset = new Vector2(originPoint.x, originPoint.y);
    }

    /// <summary>
    /// The dummy widget is a TopLeft sibling of the grid with a UIDragScrollView and a collider, so
    /// dragging empty grid space scrolls the view. SetDummyScrollWidgetDimension sizes it to the
    /// whole virtual grid even though only the visible cells have objects.
    /// </summary>
    void InitializeDummyScrollGameObject()
    {
      var go = new GameObject();
      go.name = "DummyScrollWidget";
      go.layer = gameObject.layer;
      go.transform.parent = gameObject.transform.parent; // Because the GameObject is top at this component's one

      dummyScrollWidget = go.AddComponent<UIWidget>();
      dummyScrollWidget.pivot = UIWidget.Pivot.TopLeft;
      go.AddComponent<UIDragScrollView>();

      NGUITools.AddWidgetCollider(go);
    }

    /// <summary>
    /// The list must not be null, and it is stored by reference. OriginalContent objects are hidden
    /// here; Update restores their alpha when they become visible.
    /// </summary>
    void SetContents(List<IScrollableGridContent> contents)
    {
      foreach (var content in contents)
      {
        if (content.HasOriginalContent)
        {
          content.OriginalContent.GetComponent<UIWidget>().alpha = 0;
        }
      }

      this.contents = contents;

      UpdateContents();
      onReposition();

      uiScrollView.ResetPosition();

      if (uiScrollView.horizontalScrollBar == null)
      {
        // The one-frame delay goes through LateStart, so the scroll bars are assigned after
        // ResetPosition has taken effect.
        LateStart(() => {
          uiScrollView.horizontalScrollBar = horizontalScrollBar;
        }, 1);
      }

      if (uiScrollView.verticalScrollBar == null)
      {
        LateStart(() => {
          uiScrollView.verticalScrollBar = verticalScrollbar;
        }, 1);
      }
    }

    /// <summary>
    /// Items is set first because SetDummyScrollWidgetDimension reads Lines and Rows from the
    /// arrangement.
    /// </summary>
    void UpdateContents()
    {
      arrangementRule.Items = contents.Count;

      PrepareContentGameObjectBuffer();
      SetDummyScrollWidgetDimension();
    }

    /// <summary>
    /// Returns the grid's top-left point and size, with height extending downward. Example: Center
    /// pivots, a 300x400 grid and 100x80 cells at the origin give x -150-50 = -200 and y 200+40 =
    /// 240; scrollMargin widens both sizes.
    /// </summary>
    Rect GetDrawingRect()
    {
      Vector2 gridSize = GetGridTotalSize();
      Vector3 position = gameObject.transform.localPosition;

      // Offset of the grid content - pos + (1 - offset)
      float posX = position.x - (offset.x * gridSize.x) - (contentOffset.x * cellWidth);
      float posY = position.y + ((1.0f - offset.y) * gridSize.y) + ((1.0f - contentOffset.y) * cellHeight);

      return new Rect(posX, posY, gridSize.x + scrollMargin.x, gridSize.y + scrollMargin.y);
    }

    /// <summary>
    /// Width and height are truncated to int for the widget.
    /// </summary>
    void SetDummyScrollWidgetDimension()
    {
      Rect drawingRect = GetDrawingRect();

      dummyScrollWidget.gameObject.transform.localPosition = new Vector3(drawingRect.x, drawingRect.y, 0.0f);
      dummyScrollWidget.width = (int)drawingRect.width;
      dummyScrollWidget.height = (int)drawingRect.height;
    }

    Vector2 GetGridTotalSize()
    {
      return new Vector2(cellWidth * arrangementRule.Rows, cellHeight * arrangementRule.Lines);
    }

    void PrepareContentGameObjectBuffer()
    {
      // Every child of the grid returns to the local origin, including bound ones; a rebind moves
      // them back to their cells.
      foreach (Transform child in gameObject.transform)
      {
        child.localPosition = Vector3.zero;
      }

      Vector4 region = uiPanel.baseClipRegion;

      // Columns are ceil(width/cellWidth)+1, capped at itemsLimit, and rows are
      // ceil(height/cellHeight)+2. Example: a 600x400 clip with 100x80 cells and a limit of 5
      // gives 5 x 7 = 35 objects, reduced to 20 when there are 20 contents.
      int clippedCellColumn = Math.Min((int)Math.Ceiling(region.z / cellWidth) + 1, itemsLimit);
      int clippedCellRow = (int)Math.Ceiling(region.w / cellHeight) + 2;

      int bufferSize = clippedCellColumn * clippedCellRow;
      bufferSize = Math.Min(bufferSize, (Contents != null) ? Contents.Count : bufferSize);

      int currentBufferSize = contentGameObjects.Count;
      if (currentBufferSize < bufferSize)
      {
        for (int i = 0; i < bufferSize - currentBufferSize; ++i)
        {
          // New objects start hidden and are named by their pool index.
          var go = NGUITools.AddChild(gameObject, contentPrefab);
          contentGameObjects.Add(go);

          UIWidget widget = go.GetComponent<UIWidget>();
          widget.alpha = 0.0f;
          widget.MakePixelPerfect();
          go.name = string.Format("{0}", i + currentBufferSize);
        }
      }
      else if (bufferSize < currentBufferSize)
      {
        // Shrinking takes the surplus from the front of the pool, detaching any bound content
        // before destroying it.
        GameObject[] gameObjects = new GameObject[currentBufferSize - bufferSize];
        for (int i = 0; i < currentBufferSize - bufferSize; ++i)
        {
          gameObjects[i] = contentGameObjects[i];
        }

        foreach (var go in gameObjects)
        {
          // If the game object set with a content yet, should reset it.
          if (gameObjectsContentMap.ContainsKey(go))
          {
            DetachContentFromGameObject(go);
          }

          contentGameObjects.Remove(go);
          gameObjectsContentMap.Remove(go);

          // DestroyImmediate removes the object before an immediate Update in the same frame can
          // reuse the pool.
          DestroyImmediate(go);
        }
      }
    }

    /// <summary>
    /// Returns the first pooled object that has no content bound, or null when every one is in use.
    /// </summary>
    GameObject GetUnusedContentGameObject()
    {
      foreach (var go in contentGameObjects)
      {
        if (!gameObjectsContentMap.ContainsKey(go))
        {
          return go;
        }
      }

      return null;
    }

    /// <summary>
    /// Initialize lets the content fill the object; both maps are then updated and the object is
    /// made visible.
    /// </summary>
    void AttachContentToGameObject(GameObject gameObject, IScrollableGridContent content)
    {
      content.Initialize(gameObject);

      gameObjectsContentMap[gameObject] = content;
      contentGameObjectsMap[content] = gameObject;

      gameObject.GetComponent<UIWidget>().alpha = 1.0f;
    }

    /// <summary>
    /// Binds in both maps like AttachContentToGameObject but without Initialize, and leaves the
    /// object hidden.
    /// </summary>
    void MarkGameObjectAsUsed(GameObject gameObject, IScrollableGridContent content)
    {
      gameObjectsContentMap[gameObject] = content;
      contentGameObjectsMap[content] = gameObject;

      gameObject.GetComponent<UIWidget>().alpha = 0.0f;
    }

    /// <summary>
    /// An unbound object makes the dictionary indexer throw KeyNotFoundException. BeforeDetach runs
    /// while the binding still exists, and the hidden object then returns to the free pool.
    /// </summary>
    void DetachContentFromGameObject(GameObject gameObject)
    {
      if (gameObject == null)
      {
        throw new Exception("gameObject can not be null!");
      }

      if (gameObjectsContentMap[gameObject] == null)
      {
        throw new Exception("Any IScrollableGridContent has not been attached to the game object");
      }

      IScrollableGridContent content = gameObjectsContentMap[gameObject];
      content.BeforeDetach(gameObject);

      gameObjectsContentMap.Remove(gameObject);
      contentGameObjectsMap.Remove(content);

      gameObject.GetComponent<UIWidget>().alpha = 0.0f;
    }

    #endregion

    #region Content animation management(insert/remove)

    /// <summary>
    /// Returns false while another insert runs. With slideDuration 0 and no wait, the whole
    /// routine, OnCompleted included, finishes before this returns true.
    /// </summary>
    public bool InsertContent(int index, IScrollableGridContent content, float slideDuration = 0.0f, float waitBeforeShowContent = 0.0f, Action onCompleted = null)
    {
      if (currentInsertContent != null)
      {
        return false;
      }

      InsertContentData insertContentData = new InsertContentData()
      {
        ContentIndex = index,
        Content = content,
        SlideDuration = slideDuration,
        WaitBeforeShowContent = waitBeforeShowContent,
        State = InsertContentData.StateType.Initialized,
        OnCompleted = onCompleted,
      };

      StartCoroutine(InsertContentRoutine(insertContentData));

      return true;
    }

    /// <summary>
    /// Returns false while another removal runs; the list itself changes only after the slides
    /// finish.
    /// </summary>
    public bool RemoveContent(int index, float slideDuration = 0.0f, Action onCompleted = null)
    {
      if (currentRemoveContent != null)
      {
        return false;
      }

      RemoveContentData removeContentData = new RemoveContentData()
      {
        ContentIndex = index,
        SlideDuration = slideDuration,
        State = RemoveContentData.StateType.Initialized,
        OnCompleted = onCompleted,
      };

      StartCoroutine(RemoveContentRoutine(removeContentData));

      return true;
    }

    /// <summary>
    /// The index must be between 0 and Count, or List.Insert throws. After the immediate update,
    /// every visible cell is already at its final place; each later content is moved back to the
    /// previous entry's cell and slides to its own.
    /// </summary>
    IEnumerator InsertContentRoutine(InsertContentData insertContentData)
    {
      currentInsertContent = insertContentData;

      // Sliding is set only after the synchronous Update, so that Update places OriginalContent
      // objects at their new cells once and then leaves them to the slides.
      insertContentData.State = InsertContentData.StateType.Inserting;

      contents.Insert(insertContentData.ContentIndex, insertContentData.Content);
      UpdateContentsImmediately();

      insertContentData.State = InsertContentData.StateType.Sliding;

      var toShowContents = this.toShowContents;
      var contentGameObjectsMap = this.contentGameObjectsMap;

      GridContent? insertGridContent = null;
      int slideCount = 0;
      int toShowGridContentCount = toShowContents.Count;
      var toShowGridContents = new List<GridContent>(toShowContents.Values);

      for (int contentIndex = 0; contentIndex < toShowGridContentCount; ++contentIndex)
      {
        var content = toShowGridContents[contentIndex];
        GridContent? prevContent = null;

        if (0 < contentIndex)
        {
          prevContent = toShowGridContents[contentIndex - 1];
        }

        int currentContentIndex = content.ContentIndex;
        GameObject currentContentGameObject = null;

        if (content.Content.HasOriginalContent)
        {
          currentContentGameObject = content.Content.OriginalContent;
        }
        else if (contentGameObjectsMap.ContainsKey(content.Content))
        {
          currentContentGameObject = contentGameObjectsMap[content.Content];
        }

        // The inserted cell stays hidden until the slides and the wait are over.
        if (currentContentIndex == insertContentData.ContentIndex)
        {
          insertGridContent = content;

          if (currentContentGameObject != null)
          {
            UIWidget widget = currentContentGameObject.GetComponent<UIWidget>();
            widget.alpha = 0.0f;
          }
        }
        else if (currentContentIndex > insertContentData.ContentIndex && prevContent != null)
        {
          // Moves the object to the cell of the entry listed before it in toShowContents, then
          // slides it to its own cell.
          currentContentGameObject.transform.localPosition = GetAppropriatePosition(prevContent.Value.Line, prevContent.Value.Row);

          ++slideCount;
          Action onSlideCompleted = () => {
            --slideCount;
          };

          StartCoroutine(SlideGameObjectRoutine(currentContentGameObject, GetAppropriatePosition(content.Line, content.Row), insertContentData.SlideDuration, onSlideCompleted));
        }
      }

      // Every slide decrements slideCount on completion, and a zero-duration slide does so
      // synchronously.
      while (slideCount > 0)
      {
        yield return null;
      }

      if (insertContentData.WaitBeforeShowContent > 0.0f)
      {
        yield return new WaitForSeconds(insertContentData.WaitBeforeShowContent);
      }

      if (insertGridContent != null)
      {
        GameObject insertContent = null;
        if (insertGridContent.Value.Content.HasOriginalContent)
        {
          insertContent = insertGridContent.Value.Content.OriginalContent;
        }
        else if (contentGameObjectsMap.ContainsKey(insertGridContent.Value.Content))
        {
          insertContent = contentGameObjectsMap[insertGridContent.Value.Content];
        }

        if (insertContent != null)
        {
          UIWidget widget = insertContent.GetComponent<UIWidget>();
          widget.alpha = 1.0f;
        }
      }

      insertContentData.State = InsertContentData.StateType.Completed;

      if (insertContentData.OnCompleted != null)
      {
        insertContentData.OnCompleted();
      }

      // Cleared only after OnCompleted, so an InsertContent call made from inside the callback
      // returns false.
      currentInsertContent = null;
    }

    /// <summary>
    /// The index must be valid, or the contents indexer throws. The removed cell is hidden, each
    /// later visible object slides toward the previous entry's cell, and only then is the item
    /// removed and the grid rebound.
    /// </summary>
    IEnumerator RemoveContentRoutine(RemoveContentData removeContentData)
    {
      currentRemoveContent = removeContentData;

      removeContentData.State = RemoveContentData.StateType.Sliding;

      var toShowContents = this.toShowContents;
      var contentGameObjectsMap = this.contentGameObjectsMap;
      IScrollableGridContent removeContent = contents[removeContentData.ContentIndex];
      GridContent? removeGridContent = null;

      if (toShowContents.ContainsKey(removeContent))
      {
        removeGridContent = toShowContents[removeContent];
      }

      if (removeGridContent != null)
      {
        GameObject removeContentGameObject = null;
        if (removeGridContent.Value.Content.HasOriginalContent)
        {
          removeContentGameObject = removeGridContent.Value.Content.OriginalContent;
        }
        else if (contentGameObjectsMap.ContainsKey(removeGridContent.Value.Content))
        {
          removeContentGameObject = contentGameObjectsMap[removeGridContent.Value.Content];
        }

        if (removeContentGameObject != null)
        {
          UIWidget widget = removeContentGameObject.GetComponent<UIWidget>();
          widget.alpha = 0.0f;
        }
      }

      int slideCount = 0;
      int toShowGridContentCount = toShowContents.Count;
      var toShowGridContents = new List<GridContent>(toShowContents.Values);

      for (int contentIndex = 0; contentIndex < toShowGridContentCount; ++contentIndex)
      {
        var content = toShowGridContents[contentIndex];
        GridContent? prevContent = null;

        if (0 < contentIndex)
        {
          prevContent = toShowGridContents[contentIndex - 1];
        }

        int currentContentIndex = content.ContentIndex;
        GameObject currentContentGameObject = null;

        if (content.Content.HasOriginalContent)
        {
          currentContentGameObject = content.Content.OriginalContent;
        }
        else if (contentGameObjectsMap.ContainsKey(content.Content))
        {
          currentContentGameObject = contentGameObjectsMap[content.Content];
        }

        if (currentContentIndex > removeContentData.ContentIndex && prevContent != null)
        {
          // The object is first reset to its own cell, since it may have been left elsewhere, and
          // then slides one cell back.
          currentContentGameObject.transform.localPosition = GetAppropriatePosition(content.Line, content.Row);

          ++slideCount;
          Action onSlideCompleted = () => {
            --slideCount;
          };

          StartCoroutine(SlideGameObjectRoutine(currentContentGameObject, GetAppropriatePosition(prevContent.Value.Line, prevContent.Value.Row), removeContentData.SlideDuration, onSlideCompleted));
        }
      }

      while (slideCount > 0)
      {
        yield return null;
      }

      removeContentData.State = RemoveContentData.StateType.Removing;

      // The list changes after the slides, so the old layout stays in place while they run; the
      // rebind then puts every object at the cell its slide ended on.
      contents.RemoveAt(removeContentData.ContentIndex);
      UpdateContentsImmediately();

      removeContentData.State = RemoveContentData.StateType.Completed;

      if (removeContentData.OnCompleted != null)
      {
        removeContentData.OnCompleted();
      }

      // Cleared after OnCompleted, as with inserts, so ClipOutAndInsertRoutine's wait ends only
      // after the callback.
      currentRemoveContent = null;
    }

    /// <summary>
    /// A zero or negative duration jumps to the target and calls onComplete synchronously;
    /// otherwise a linear local-space iTween runs and this waits for its oncomplete.
    /// </summary>
    IEnumerator SlideGameObjectRoutine(GameObject go, Vector3 position, float duration, Action onComplete)
    {
      if (duration <= 0.0f)
      {
        go.transform.localPosition = position;
        onComplete();
        yield break;
      }

      bool isSliding = true;

      Action onSlideCompleted = () => {
        isSliding = false;
      };

      var slideTweenOption = iTween.Hash("position", position, "islocal", true, "easetype", iTween.EaseType.linear, "time", duration, "oncomplete", onSlideCompleted);

      iTween.MoveTo(go, slideTweenOption);

      while(isSliding)
      {
        yield return null;
      }

      onComplete();
    }

    /// <summary>
    /// With frames 0 the routine runs synchronously inside StartCoroutine; with 1 it runs on the
    /// next frame.
    /// </summary>
    void LateStart(Action routine, int frames)
    {
      StartCoroutine(GetLateStartRoutine(routine, frames));
    } 

    IEnumerator GetLateStartRoutine(Action routine, int frames)
    {
      int frameCount = 0;
      while (true)
      {
        // Yields once per frame until frames yields have passed.
        if (frames <= frameCount) break;
        ++frameCount;
        yield return null;
      }

      routine();
    }

    #endregion
  }
}
