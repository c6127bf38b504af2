/*
 * Static helpers for NGUI screens: they find UIRoots, panels and widgets by layer or by ancestry,
 * read and reorder depth and sortingOrder, turn corners into Rects, instantiate prefabs under UI
 * roots, read and move vertical scroll views, reparent objects, start alpha tweens and set
 * thumbnail textures on materials. The depth helpers form a chain: ToForefront calls
 * GetShallowestDepth and ToBackground calls GetDeepestDepth. Each of those picks GetPanels when
 * the object itself carries a UIPanel and GetWidgetsInPanel otherwise. Int32.MinValue and
 * Int32.MaxValue come back as "nothing found" markers that the callers test before changing any
 * depth. Several lookups default to the "2DUI" layer, and the only shared state read is NGUI's
 * static UIRoot.list and UIPanel.list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
namespace Landetix.GameComponent.Common.UI
{
    /// <summary>
    /// UI開発週り（NGUI）のユーティリティクラス
    /// </summary>
    public static class UIMisc
    {
        private delegate UIRoot SearchFunc(Transform t);

        /// <summary>
        /// UIRootを取得する
        /// 引数に渡されたGameObject以下の最も近いUIRootを探すので、
        /// UIの親を指定すれば、自分が属しているUIRootを探すことができる
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static UIRoot GetUIRoot(GameObject obj)
        {
            // NGUITools.FindInParents checks obj itself and then each ancestor, returning the
            // nearest UIRoot or null; obj must be non-null because its transform is read first.
            return NGUITools.FindInParents<UIRoot>(obj.transform);
        }

        /// <summary>
        /// 指定したレイヤーのUIRootを取得する
        /// </summary>
        /// <param name="layerName"></param>
        /// <returns></returns>
        public static UIRoot GetUIRoot(string layerName = "2DUI")
        {
            // NameToLayer gives -1 for an unknown name, so no root matches and List.Find returns
            // null; when several roots share the layer, the first in UIRoot.list order wins.
            int layer = LayerMask.NameToLayer(layerName);
            return UIRoot.list.Find(n => n.gameObject.layer == layer);
        }

        /// <summary>
        /// 指定したレイヤーのUIRootを取得する
        /// </summary>
        /// <param name="layer"></param>
        /// <returns></returns>
        public static UIRoot GetUIRoot(int layer)
        {
            // Goes through the layer's name so that the string overload does the actual search.
            return GetUIRoot(LayerMask.LayerToName(layer));
        }

        /// <summary>
        /// UIRoot上のカメラを取得する
        /// </summary>
        /// <param name="root"></param>
        /// <returns></returns>
        public static Camera GetUIRootCamera(UIRoot root)
        {
            // Returns the first Camera on the root or its descendants, or null if there is none,
            // in which case GetUIRootResolution cannot read an aspect.
            return root.GetComponentInChildren<Camera>();
        }

        /// <summary>
        /// UIRootの解像度
        /// </summary>
        public static Vector2 GetUIRootResolution(UIRoot root)
        {
            Vector2 resolution = new Vector2();

            Camera cam = GetUIRootCamera(root);
            // Width is derived from the root's active height and the camera aspect: activeHeight
            // 720 with aspect 16/9 gives a resolution of 1280 x 720.
            resolution.x = root.activeHeight * cam.aspect;
            resolution.y = root.activeHeight;
            return resolution;
        }

        /// <summary>
        /// Tries the candidates in a fixed order of precedence: the HUD camera's parent while that
        /// camera is active in the hierarchy, then the first panel on "2DUI_Front", then the first
        /// root on "2DUI", then any root whose own GameObject is active, and only as a last resort
        /// a newly created root.
        /// </summary>
        public static Transform GetVisibleUITransform()
        {
            if(TeldaRel.Singleton<Hud.HudManager>.IsInstanceExist)
            {
                Camera cam = Hud.HudManager.HudCamera;
                if(cam.gameObject.activeInHierarchy)
                {
                    // Returns the camera's parent rather than the camera, so content placed there
                    // sits beside the HUD camera under the same parent.
                    return cam.transform.parent;
                }
            }

            UIPanel panel = GetPanel("2DUI_Front");
            if (panel != null)
            { 
                return panel.transform;
            }

            UIRoot uiRoot = GetUIRoot();
            if (uiRoot != null)
            {
                return uiRoot.transform;
            }

            // activeSelf reads only the root's own flag, so a root under an inactive parent still
            // qualifies here.
            foreach (UIRoot ur in UIRoot.list)
            {
                if (ur.gameObject.activeSelf)
                {
                    return ur.transform;
                }
            }

            Debug.LogError("Could not find any active UIRoot. Created a new 2D UI.");
            // The new root has no parent and uses CreateUIRoot's default "2DUI" layer.
            return CreateUIRoot().transform;
        }


        /// <summary>
        /// Returns an empty list when obj is null or has no UIRoot above it. bChildOnly limits the
        /// search to obj's subtree, including obj's own panel, instead of the whole root.
        /// includeInactive is passed on to GetComponentsInChildren.
        /// </summary>
        public static List<UIPanel> GetPanels(GameObject obj, bool bChildOnly = false, bool bIgnoreSelf = false, bool includeInactive = false)
        {
            List<UIPanel> panels = new List<UIPanel>();

            if (obj != null)
            {
                UIRoot root = GetUIRoot(obj.gameObject);

                if (root != null)
                {
                    if (bChildOnly)
                    {    // objオブジェクトのみの子のパネルを返す。
                        panels = new List<UIPanel>(obj.GetComponentsInChildren<UIPanel>(includeInactive));
                    }
                    else
                    {    // objが属しているUIRoot内のすべてのパネルを返す。
                        panels = new List<UIPanel>(root.GetComponentsInChildren<UIPanel>(includeInactive));
                    }

                    if (bIgnoreSelf)
                    {
                        UIPanel panel = obj.GetComponent<UIPanel>();
                        if (panel != null)
                        {
                            panels.Remove(panel);
                        }
                    }

                    // FindInParents stops at the nearest root, so this drops panels that belong to
                    // a UIRoot nested inside this one and keeps only panels whose nearest root is
                    // obj's root.
                    panels.RemoveAll((UIPanel n) =>
                    {
                        UIRoot rootTgt = UIMisc.GetUIRoot(n.gameObject);
                        return rootTgt != root;
                    });
                }
            }

            return panels;
        }

        /// <summary>
        /// With bIgnoreSelf false, GetComponentInParent also checks obj itself; with true, the
        /// search starts at obj's parent, so obj must have a parent transform.
        /// </summary>
        public static UIPanel GetParentPanel(this GameObject obj, bool bIgnoreSelf = false)
        {
            UIPanel panel = null;
            if (!bIgnoreSelf)
            {
                panel = obj.GetComponentInParent<UIPanel>();
            }
            else
            {
                GameObject parentObj = obj.transform.parent.gameObject;
                panel = parentObj.GetComponentInParent<UIPanel>();
            }

            return panel;
        }

        /// <summary>
        /// 指定したレイヤーのパネルを返す
        /// </summary>
        public static UIPanel GetPanel(string layerName = "2DUI")
        {
            // Scans UIPanel.list in its stored order and returns the first panel on the layer, or
            // null when none matches or the layer name is unknown.
            int layer = LayerMask.NameToLayer(layerName);
            foreach (UIPanel panel in UIPanel.list)
            {
                if (panel.gameObject.layer == layer)
                {
                    return panel;
                }
            }

            return null;
        }

        /// <summary>
        /// Finds the nearest UIPanel on obj or its ancestors. When there is none, the list stays
        /// empty and the removal steps below have nothing to act on. GetComponentsInChildren is
        /// called without includeInactive, so only active widgets are collected.
        /// </summary>
        public static List<UIWidget> GetWidgetsInPanel(GameObject obj, bool bChildOnly = false, bool bIgnoreSelf = false)
        {
            List<UIWidget> widgets = new List<UIWidget>();

            if (obj != null)
            {
                UIPanel panel = obj.GetComponentInParent<UIPanel>();

                if (panel != null)
                {
                    if (bChildOnly)
                    {    // objオブジェクトのみの子のウィジェットを返す。
                        widgets = new List<UIWidget>(obj.GetComponentsInChildren<UIWidget>());
                    }
                    else
                    {    // objが属しているパネル内のすべてのウィジェットを返す。
                        widgets = new List<UIWidget>(panel.GetComponentsInChildren<UIWidget>());
                    }
                }

                if (bIgnoreSelf)
                {
                    UIWidget widget = obj.GetComponent<UIWidget>();
                    if (widget != null)
                    {
                        widgets.Remove(widget);
                    }
                }

                // Drops widgets whose nearest panel is a different, nested panel, so the result
                // holds only widgets drawn by obj's own panel.
                widgets.RemoveAll((UIWidget n) =>
                {
                    UIPanel panelTgt = n.GetComponentInParent<UIPanel>();
                    return panelTgt != panel;
                });
            }

            return widgets;
        }

        /// <param name="maxPanelSortingOrder">maxPanelSortingOrder は、ソートオーダーの最大値。obj がパネルでない場合は int.MinValue を入れる。</param>
        public static int GetShallowestDepth(GameObject obj, bool excludeSortingOrderOfChildPanels, out int maxPanelSortingOrder, bool bChildOnly = false, bool bIgnoreSelf = false)
        {
            // "Shallowest" means the highest depth value found, starting from the Int32.MinValue
            // marker: panels at depths 3, 7 and 5 give 7. When nothing is found, the marker is
            // returned and a warning is logged.
            int shallowDepth = Int32.MinValue;

            UIPanel selfPanel = obj.GetComponent<UIPanel>();
            maxPanelSortingOrder = Int32.MinValue;

            // Whether obj itself has a UIPanel decides the scale: panels are compared with the
            // other panels in the same UIRoot, and plain objects are compared with the widgets in
            // their panel.
            if (selfPanel == null)
            {
                List<UIWidget> widgets = UIMisc.GetWidgetsInPanel(obj, bChildOnly, bIgnoreSelf);

                foreach (UIWidget w in widgets)
                {
                    shallowDepth = Mathf.Max(shallowDepth, w.depth);
                }
            }
            else
            {
                List<UIPanel> panels = UIMisc.GetPanels(obj, bChildOnly, bIgnoreSelf, excludeSortingOrderOfChildPanels);
                HashSet<UIPanel> panelsOfSortingOrderExclusion = null;

                // When exclusion is requested, every panel in obj's own subtree, including
                // inactive ones and obj's own panel, is left out of the sortingOrder maximum but
                // still counts for depth; otherwise the empty set excludes nothing.
                if (excludeSortingOrderOfChildPanels)
                {
                    panelsOfSortingOrderExclusion = new HashSet<UIPanel>(obj.gameObject.GetComponentsInChildren<UIPanel>(true));
                }
                else
                {
                    panelsOfSortingOrderExclusion = new HashSet<UIPanel>();
                }

                foreach (UIPanel p in panels)
                {
                    shallowDepth = Mathf.Max(shallowDepth, p.depth);
                    // maxPanelSortingOrder stays Int32.MinValue if no panels are found or every
                    // panel found is excluded, and callers read that as "leave sortingOrder
                    // alone".
                    if (maxPanelSortingOrder < p.sortingOrder
                        && !panelsOfSortingOrderExclusion.Contains(p))
                    {
                        maxPanelSortingOrder = p.sortingOrder;
                    }
                }
            }

            if (shallowDepth == Int32.MinValue)
            {
                Debug.LogWarning("none of UIWidget or UIPanel object found.");
            }

            return shallowDepth;
        }

        public static int GetDeepestDepth(GameObject obj, bool bChildOnly = false, bool bIgnoreSelf = true)
        {
            // Mirrors GetShallowestDepth by taking the lowest depth, with Int32.MaxValue as the
            // "nothing found" marker. bIgnoreSelf defaults to true here, unlike the shallow
            // variant.
            int deepestDepth = Int32.MaxValue;

            UIPanel selfPanel = obj.GetComponent<UIPanel>();

            if (selfPanel == null)
            {
                List<UIWidget> widgets = UIMisc.GetWidgetsInPanel(obj, bChildOnly, bIgnoreSelf);

                foreach (UIWidget w in widgets)
                {
                    deepestDepth = Mathf.Min(deepestDepth, w.depth);
                }
            }
            else
            {
                List<UIPanel> panels = UIMisc.GetPanels(obj, bChildOnly, bIgnoreSelf);

                foreach (UIPanel p in panels)
                {
                    deepestDepth = Mathf.Min(deepestDepth, p.depth);
                }
            }

            if (deepestDepth == Int32.MaxValue)
            {
                Debug.LogWarning("none of UIWidget or UIPanel object found.");
            }

            return deepestDepth;
        }

        public static GameObject ToForefront(this GameObject obj, bool arrangeSortingOrderOfChildPanels = false)
        {
            int maxPanelSortingOrder = Int32.MinValue;

            // bIgnoreSelf is true, so obj's own panel or widget does not count toward the maximum
            // it must rise above.
            int shallowDepth = UIMisc.GetShallowestDepth(obj, arrangeSortingOrderOfChildPanels, out maxPanelSortingOrder, false, true);
            if (shallowDepth != Int32.MinValue)
            {
                // NGUITools.AdjustDepth shifts depths by the given amount rather than setting
                // them: if the others reach 7 and obj is at 2, obj moves by 8 to 10.
                NGUITools.AdjustDepth(obj, shallowDepth + 1);
            }

            if (maxPanelSortingOrder != Int32.MinValue)
            {
                // Every panel in obj's subtree, including its own panel and inactive ones, is
                // shifted by max+1. For example, with a max of 4, child orders 0 and 2 become 5
                // and 7, so their relative order is kept.
                if (arrangeSortingOrderOfChildPanels)
                {
                    List<UIPanel> childPanels = new List<UIPanel>();
                    childPanels.AddRange(obj.transform.GetComponentsInChildren<UIPanel>(true));
                    childPanels.ForEach(p =>
                    {
                        p.sortingOrder += maxPanelSortingOrder + 1;
                    });
                }
                else
                {
                    // Without arranging children, only obj's own panel changes, and it takes the
                    // same sortingOrder as the highest one found.
                    UIPanel selfpanel = obj.GetComponent<UIPanel>();
                    if (selfpanel != null)
                    {
                        selfpanel.sortingOrder = maxPanelSortingOrder;
                    }
                }
            }


            return obj;
        }

        public static GameObject ToBackground(GameObject obj)
        {
            // The deepest depth is taken from the siblings in the same root or panel, with obj
            // itself excluded.
            int deepestDepth = UIMisc.GetDeepestDepth(obj, false, true);
            if (deepestDepth != Int32.MaxValue)
            {
                UIPanel selfPanel = obj.GetComponent<UIPanel>();
                UIWidget selfWidget = obj.GetComponent<UIWidget>();
                // obj's current depth comes from its panel, else from its widget, else 0.
                int selfDepth = selfPanel != null ? selfPanel.depth : (selfWidget != null ? selfWidget.depth : 0);
                // AdjustDepth adds its argument, so subtracting selfDepth lands obj one below the
                // deepest: with a deepest of 3 and a self depth of 5, the shift is -3 and obj ends
                // at 2.
                NGUITools.AdjustDepth(obj, deepestDepth - 1 - selfDepth);
            }

            return obj;
        }

        public static Rect GetRect(UIPanel panel, bool bWorld = false)
        {
            if (panel != null)
            {
                if (!bWorld)
                {
                    // black magic for clipping issue of panel.
                    Vector3[] corners = panel.worldCorners;

                    // Moves each world corner into the panel's own space. Corner 0 is bottom-left
                    // and corner 2 is top-right, so corners at (-100,-50) and (100,50) give
                    // Rect(-100,-50,200,100).
                    for (int i = 0; i < 4; ++i)
                    {
                        Vector3 v = corners[i];
                        v = panel.transform.InverseTransformPoint(v);
                        corners[i] = v;
                    }

                    return new Rect(corners[0].x, corners[0].y, corners[2].x - corners[0].x, corners[2].y - corners[0].y);
                }
                else
                {
                    Vector3[] corners = panel.worldCorners;
                    return new Rect(corners[0].x, corners[0].y, corners[2].x - corners[0].x, corners[2].y - corners[0].y);
                }
            }
            else
            {
                // A null panel yields a zero-sized Rect at the origin rather than an exception.
                return new Rect();
            }
        }

        public static Rect GetRect(UIWidget widget, bool bWorld = false)
        {
            if (widget != null)
            {
                if (!bWorld)
                {
                    // Widgets already expose local corners, so no transform step is needed here,
                    // unlike the panel overload.
                    Vector3[] corners = widget.localCorners;
                    return new Rect(corners[0].x, corners[0].y, corners[2].x - corners[0].x, corners[2].y - corners[0].y);
                }
                else
                {
                    Vector3[] corners = widget.worldCorners;
                    return new Rect(corners[0].x, corners[0].y, corners[2].x - corners[0].x, corners[2].y - corners[0].y);
                }
            }
            else
            {
                return new Rect();
            }
        }

        /// <summary>
        /// The extension is total, split half on each side: (0,0,10,10) with 4 and 2 becomes
        /// (-2,-1,14,12).
        /// </summary>
        public static Rect Inflate(Rect inR, float extX, float extY)
        {
            Rect r = new Rect(inR);
            r.x -= extX / 2.0f;
            r.y -= extY / 2.0f;

            r.width += extX;
            r.height += extY;

            return r;
        }

        /// <summary>
        /// 指定の矩形を含む、最小の矩形を返す
        /// </summary>
        public static Rect Union(Rect r1, Rect r2)
        {
            // Takes the smallest minimum and the largest maximum on each axis: (0,0,2,2) and
            // (1,-1,3,2) give (0,-1,4,3).
            Vector2 min = new Vector2(Mathf.Min(r1.min.x, r2.min.x), Mathf.Min(r1.min.y, r2.min.y));
            Vector2 max = new Vector2(Mathf.Max(r1.max.x, r2.max.x), Mathf.Max(r1.max.y, r2.max.y));
            return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
        }

        public static void AdjustToTarget(UIRect rectToAdjust, GameObject targetObj)
        {
            // Zeroing the position and setting every anchor to relative 0 or 1 with absolute 0
            // makes the rect's edges line up with the target's edges once SetAnchor attaches it.
            rectToAdjust.transform.localPosition = Vector3.zero;
            rectToAdjust.topAnchor.relative = 1.0f;
            rectToAdjust.topAnchor.absolute = 0;
            rectToAdjust.bottomAnchor.relative = 0.0f;
            rectToAdjust.bottomAnchor.absolute = 0;
            rectToAdjust.leftAnchor.relative = 0.0f;
            rectToAdjust.leftAnchor.absolute = 0;
            rectToAdjust.rightAnchor.relative = 1.0f;
            rectToAdjust.rightAnchor.absolute = 0;
            rectToAdjust.SetAnchor(targetObj);
        }

        #region AddChild
        public static GameObject AddChild(this GameObject parent, GameObject prefab)
        {            
            // NGUITools.AddChild instantiates the prefab under parent. The copy is then moved onto
            // parent's layer, which is applied to its whole subtree, and the layer is left as
            // instantiated when parent is null.
            GameObject child = NGUITools.AddChild(parent, prefab);

            if (parent != null)
            {
                NGUITools.SetLayer(child, parent.layer);
            }

            return child;
        }

        /// <summary>
        /// 指定したレイヤーのUIRootの子供にオブジェクトを追加する
        /// </summary>
        /// <param name="prefab"></param>
        /// <param name="uiRootLayerName"></param>
        /// <returns></returns>
        public static GameObject AddChild(GameObject prefab, string uiRootLayerName = "2DUI")
        {
            // Returns null with a warning when no root exists on that layer.
            UIRoot uiRoot = UIMisc.GetUIRoot(uiRootLayerName);
            if (uiRoot == null)
            {
                Debug.LogWarning("failed to find UIRoot named " + uiRootLayerName);
                return null;
            }

            return NGUITools.AddChild(uiRoot.gameObject, prefab);
        }

        public static GameObject AddChildWithResourceLoad(GameObject parent, string resourcePrefabPath)
        {
            GameObject prefab = Resources.Load(resourcePrefabPath) as GameObject;
            if (prefab == null)
            {
                Debug.LogWarning("the prefab in the path " + resourcePrefabPath + " is missing.");
                return null;
            }

            // Resolves to the GameObject extension overload, so the instance also takes parent's
            // layer.
            return UIMisc.AddChild(parent, prefab);
        }

        public static Component AddChildAndGetComponent(GameObject parent, GameObject prefab, Type componentType)
        {
            // The component is read from the new instance, and the call returns null if the
            // instance lacks that component type.
            GameObject child = AddChild(parent, prefab);
            return child.GetComponent(componentType);
        }

        public static Component AddChildAndGetComponent(GameObject parent, string uiRootLayerName, Type componentType)
        {
            // With a string second argument this resolves to the layer overload, so parent is the
            // object instantiated under the UIRoot on uiRootLayerName.
            GameObject child = AddChild(parent, uiRootLayerName);
            return child.GetComponent(componentType);
        }

        public static Component AddChildWithResourceLoadAndGetComponent(GameObject parent, string resourcePrefabPath, Type componentType)
        {
            GameObject child = AddChildWithResourceLoad(parent, resourcePrefabPath);
            return child.GetComponent(componentType);
        }
        #endregion

        /// <summary>
        /// UIRootを作成。parentがnull設定されているならparentを設定しない。
        /// </summary>
        public static UIRoot CreateUIRoot(GameObject parent = null, string layerName = "2DUI")
        {
            // NGUITools.AddChild with false creates an empty GameObject under parent, or at the
            // scene root when parent is null.
            GameObject go = NGUITools.AddChild(parent, false);
            UIRoot root = go.AddComponent<UIRoot>();
            go.layer = LayerMask.NameToLayer(layerName);
            go.name = "UI Root";

            // Constrained scaling with manualHeight set to the base screen height rounded to a
            // whole number keeps UI sizes tied to that height, and adjustByDPI additionally scales
            // by screen DPI.
            root.scalingStyle = UIRoot.Scaling.Constrained;
            float baseHeight = TeldaRel.CameraController.ScreenSetting.BaseHeight;
            root.manualHeight = Mathf.RoundToInt(baseHeight);
            root.adjustByDPI = true;

            return root;
        }

        public static float GetDragAmount(UIScrollView scrollView)
        {
            UIPanel panel = scrollView.GetComponent<UIPanel>();
            Bounds bounds = scrollView.bounds;
            // A bounds box that is flat in either axis has nothing to scroll, so float.MaxValue is
            // returned instead of dividing by zero.
            if (bounds.min.x == bounds.max.x || bounds.min.y == bounds.max.y) return float.MaxValue;

            Vector4 clip = panel.finalClipRegion;
            float hy = clip.w * 0.5f;
            // bottomY and topY are the clip centre's lowest and highest positions inside the
            // content, and soft clipping widens both by the softness.
            float bottomY = bounds.min.y + hy;
            float topY = bounds.max.y - hy;

            if (panel.clipping == UIDrawCall.Clipping.SoftClip)
            {
                bottomY -= panel.clipSoftness.y;
                topY += panel.clipSoftness.y;
            }

            float dragAmt = (clip.y - bottomY) / (topY - bottomY);

            // Inverted so that 0 means top and 1 means bottom. Bounds from -500 to 500 with a clip
            // height of 200 give a range of -400 to 400, and a clip.y of 400 returns 0 while a
            // clip.y of 0 returns 0.5.
            return 1.0f - dragAmt;
        }


        /// <summary>
        /// スクロールビューの上端までいけるスクロール量を返します
        /// </summary>
        public static float GetRemainingScrollPixels(UIScrollView scrollView)
        {
            UIPanel panel = scrollView.GetComponent<UIPanel>();
            Bounds bounds = scrollView.bounds;
            if (bounds.min.x == bounds.max.x || bounds.min.y == bounds.max.y) return float.MaxValue;

            Vector4 clip = panel.finalClipRegion;
            float hy = clip.w * 0.5f;
            float bottomY = bounds.min.y + hy;
            float topY = bounds.max.y - hy;

            if (panel.clipping == UIDrawCall.Clipping.SoftClip)
            {
                bottomY -= panel.clipSoftness.y;
                topY += panel.clipSoftness.y;
            }

            // The result is how far the clip centre sits above its lowest position: with a bottomY
            // of -400 and a clip.y of 100, it returns 500.
            return clip.y - bottomY;
        }

        public static void MoveVerticalScrollView(UIScrollView scrollView, float regionY)
        {
            UIPanel panel = scrollView.GetComponent<UIPanel>();

            Vector4 newClippingRegion = panel.finalClipRegion;
            Vector4 basicClippingRegoin = panel.baseClipRegion;

            Vector3 pos = panel.transform.localPosition;
            // The transform moves opposite to the clip change: going from a clip y of 100 to 300
            // lowers the panel by 200, while the clip offset below moves by 200 so the visible
            // window holds its place.
            pos.y += newClippingRegion.y - regionY;

            panel.transform.localPosition = pos;

            newClippingRegion.y = regionY;

            // The offset is measured from the base clip region, so the final clip centre becomes
            // regionY on y.
            panel.clipOffset = new Vector2(newClippingRegion.x - basicClippingRegoin.x, newClippingRegion.y - basicClippingRegoin.y);

            // Called after both changes so that the scrollbars reflect the new position.
            scrollView.UpdateScrollbars();
        }

        /// <summary>
        /// Change ui parent.
        /// This handles Transform and layer.
        /// </summary>
        /// <param name="objForChange">Object for change.</param>
        /// <param name="newParent">New parent.</param>
        public static void ChangeUIParent(GameObject objForChange, Transform newParent)
        {
            // Change Parent
            objForChange.transform.parent = newParent;
            // The new layer comes from newParent and is applied to the whole subtree, so newParent
            // must be non-null. MarkParentAsChanged lets the NGUI components underneath find their
            // new panel.
            NGUITools.SetLayer(objForChange, (newParent as Transform).gameObject.layer);
            NGUITools.MarkParentAsChanged(objForChange);
        }


        public static TweenAlpha BeginTweenAlpha(GameObject target, float from, float to, float duration, EventDelegate.Callback onFinished = null)
        {
            // Begin reuses or adds the tweener and starts it over the given duration. from and to
            // are set afterwards, on the returned instance.
            TweenAlpha twn = UITweener.Begin<global::TweenAlpha>(target, duration);
            if(onFinished != null)
            {
                // The callback is wrapped as one-shot, so it fires once and is then removed even
                // if the tweener is reused.
                twn.AddOnFinished(SpawnOneShotEventDelegate(onFinished));
            }
            twn.from = from;
            twn.to = to;
            return twn;
        }

        private static EventDelegate SpawnOneShotEventDelegate(EventDelegate.Callback callBack)
        {
            return new EventDelegate(callBack)
            {
                oneShot = true
            };
        }

        //uiObjに含まれるNGUIObjectのいずれかが変更された時に、他のNGUIobject(子供に含まれるものも個別に更新する)
        public static void InvalidateRecurrsively(GameObject uiObj)
        {
            // Only active UIRects are collected, and each is invalidated with includeChildren
            // false because every descendant is already in the array.
            UIRect[] childrenObjs = uiObj.GetComponentsInChildren<UIRect>();
            foreach(UIRect rect in childrenObjs)
            {
                rect.Invalidate(false);
            }
        }

        /// <summary>
        /// Sets the material's _MainTex to the cached texture at thumbnailPath and its _MaskTex to
        /// the same path with "_mask" before the extension: "a/b.png" uses "a/b.png" and
        /// "a/b_mask.png". A path with no dot keeps the whole path as the base and gets ".png". If
        /// either texture is missing, the material keeps its textures and an error is logged.
        /// </summary>
        public static Material SetThumbnailTextures(Material mat, string thumbnailPath)
        {
            if (mat != null)
            {
                // Only the last dot counts: "a/b.c.png" gives the base "a/b.c" and the extension
                // ".png".
                int dotIndex = thumbnailPath.LastIndexOf(".");
                string extension = (dotIndex >= 0) ? thumbnailPath.Substring(dotIndex, thumbnailPath.Length - dotIndex) : ".png";
                string orgBaseName = (dotIndex >= 0) ? thumbnailPath.Substring(0, dotIndex) : thumbnailPath;
                string baseName = orgBaseName + extension;
                Texture2D tex = CachedResourceManager.Instance.ResourceCache.GetResource<Texture2D>(baseName);
                Texture2D maskTex = CachedResourceManager.Instance.ResourceCache.GetResource<Texture2D>(orgBaseName + "_mask" + extension);

                if (tex != null && maskTex != null)
                {
                    mat.SetTexture("_MainTex", tex);
                    mat.SetTexture("_MaskTex", maskTex);
                }
                else
                {
                    // The message names the main texture's path even when only the mask texture is
                    // missing.
                    Debug.LogError("failed to load assetbundle textue : " + baseName);
                }
            }
            // The material is returned unchanged when it is null or either texture is missing.
            return mat;
        }
    }
}
