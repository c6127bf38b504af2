/*
 * Keeps a vertical NGUI scroll list of scenario cells snapped so that one cell rests on a fixed
 * line in the visible area, and shapes every cell by its distance from that line. After Initialize
 * hands over the cells and the world model, each Update works out the visible area from the
 * panel's clip offset. It then snaps to the nearest cell once the list is not being dragged and
 * has slowed enough, and sets each cell's alpha, scale and sprite. A tap on a cell or a finished
 * grid reposition also triggers a snap, and the Focus, FocusOut and StartToSnap events report
 * these changes to listeners. The display and hide routines play the cells' own animations, and
 * the isHiding flag they set pauses the per-frame work while the cells are hidden.
 */
using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.Model;
using Landetix.Model.WorldMap;
using Landetix.GameComponent.WorldMap.RewardDetail;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.Tutorial;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;


using System;
using System.Collections;
using System.Collections.Generic;

using TeldaRel;

using UnityEngine;

using DeALDevice;
using TeldaRel.DeAL;

using Application = UnityEngine.Application;

namespace Landetix.GameComponent.WorldMap.Regular
{
    public class RegularScenarioListController : GameBehaviour
    {
        /// <summary>
        /// Raised with a cell when a snap focuses it; the empty default delegates let all four
        /// events be raised without a null check.
        /// </summary>
        public event Action<RegularScenarioCellController> Focus = delegate(RegularScenarioCellController a){};
        /// <summary>
        /// Raised every frame for each processed cell lying 30 or more units from the focus line,
        /// so handlers see repeated calls for the same cell.
        /// </summary>
        public event Action<RegularScenarioCellController> FocusOut = delegate(RegularScenarioCellController a){};
        /// <summary>
        /// Raised when an animated snap starts and after an instant restore of the saved selection,
        /// but not by the instant branch of SnapTo.
        /// </summary>
        public event Action<RegularScenarioCellController> StartToSnap = delegate(RegularScenarioCellController a){};
        /// <summary>
        /// Raised once after a grid reposition restores an already selected scenario, with that
        /// scenario's model.
        /// </summary>
        public event Action<RegularScenarioViewModel> SelectScenarioWithoutAnimation = delegate(RegularScenarioViewModel a){};
        private UIScrollView uiScrollView;
        private UIPanel uiPanel;
        
        private GameObject uiGridGameObject;
        
        /// <summary>
        /// True while a snap is running; Update checks it so a new snap does not start over an
        /// easing one, and the ease's finish callback clears it.
        /// </summary>
        private bool isSnapping = false;
        /// <summary>
        /// Y coordinate, in visible-area space, of the line that a focused cell's centre is moved
        /// onto; every distance used for snapping, scale and alpha is measured from it.
        /// </summary>
        private float CELL_CENTER = 40f;
        
        [SerializeField]
        private UIGrid grid;    
        [SerializeField]
        private UIScrollView scrollView;
        
        /// <summary>
        /// Set by ResizeCellLayout from the index of the centred cell; until then it holds the
        /// enum's first value, LAST, so the first frames use the larger snap threshold.
        /// </summary>
        private RegularScenarioListController.FOCUS currentFocus;
        
        private WorldViewModel scenarioListModel;
        private List<RegularScenarioCellController> scenarioControllerList;
        
        /// <summary>
        /// Set by the hide routines and cleared by the display routines; while it is true, Update
        /// does nothing.
        /// </summary>
        private bool isHiding = false;

        public List<RegularScenarioCellController> ScenarioControllerList
        {
            get
            {
                return scenarioControllerList;
            }
        }
    
        private void Start()
        {
        }


        /// <summary>
        /// Does the snap and layout pass only after Initialize has set the model, while no scenario
        /// is selected, and while the cells are not hidden.
        /// </summary>
        private void Update()
        {
            if(scenarioListModel == null)
            {
                return;
            }
            
            if(scenarioListModel.IsScenarioSelected)
            {
                return;
            }
            
            if(isHiding)
            {
                return;
            }

            // Negating the clip offset and adding it to a cell's local centre gives the cell's
            // position within the visible area; for example, with clipOffset.y at -200, a cell at
            // local y -150 sits at 50.
            var center = new Vector3(-uiPanel.clipOffset.x, -uiPanel.clipOffset.y, 0f);

            RegularScenarioCellController snapTarget = null;

            float snapMomentum = GetSnapMomentum();
            // Snapping waits until the finger is off the list and the vertical momentum has fallen
            // below a threshold that depends on which cell is currently focused.
            if(!uiScrollView.isDragging)
            {
                if(System.Math.Abs(uiScrollView.currentMomentum.y) < snapMomentum)
                {
                    snapTarget = GetNearestSnapTarget(center);
                    // IsFocused stops an already focused cell from being snapped to again on every
                    // frame.
                    if(snapTarget != null && !isSnapping && snapTarget.IsFocused == false)
                    {
                        this.SnapTo(snapTarget);
                    }
                }
            }

            // Alpha and scale are refreshed every frame, even while dragging or snapping, so the
            // cells follow the scroll continuously.
            AdjustAlpha(center);
            ResizeCellLayout(center);
        }

        /// <summary>
        /// Uses 0.075 when the focused cell is the first or last one and 0.002 otherwise, so the
        /// list settles on an end cell while it is still moving faster.
        /// </summary>
        private float GetSnapMomentum()
        {
            switch (currentFocus)
            {
            case RegularScenarioListController.FOCUS.TOP:
                return 0.075f;
            case RegularScenarioListController.FOCUS.LAST:
                return 0.075f;
            case RegularScenarioListController.FOCUS.MIDDLE:
                return 0.002f;
            default:
                return 0.002f;
            }
        }
    
        /// <summary>
        /// Must run before Update does any real work, since it supplies the scroll view, panel,
        /// cells and model that Update and the snap methods read.
        /// </summary>
        public void Initialize(WorldViewModel scenarioListModel, List<RegularScenarioCellController> scenarioControllerList)
        {
            this.uiScrollView = scrollView.gameObject.GetComponent<UIScrollView>();
            this.uiPanel = this.scrollView.gameObject.GetComponent<UIPanel>();

            isHiding = false;

            foreach (Transform child in this.scrollView.gameObject.transform)
            {
                // Only the first child that carries a UIGrid is kept; the loop stops there.
                var grid = child.gameObject.GetComponent<UIGrid>();
                if (grid != null)
                {
                    this.uiGridGameObject = grid.gameObject;
                    break;
                }
            }
            
            this.scenarioControllerList = scenarioControllerList;
            this.scenarioControllerList.ForEach(controller =>
            {
                // Each cell's tap is routed to OnClickScenarioController, which snaps to the
                // tapped cell.
                controller.Tap += this.OnClickScenarioController;
            });
            
            this.scenarioListModel = scenarioListModel;

            grid.Reposition();
            // When the grid reports a reposition, OnRepositionEnd picks the first snap target: the
            // saved selection or the newest scenario.
            this.grid.onReposition = this.OnRepositionEnd;
            
            // Registers the scroll view's GameObject with the tutorial director under the
            // scenario-selection mask ID.
            TutorialDirector.Instance.RegisterNGUIMaskedGameObject(TouchMaskDataHolder.TutorialMaskID.ScenarioSelection , uiScrollView.gameObject);
        }

        /// <summary>
        /// Starts every cell's display animation at once, then yields frame by frame until each
        /// cell's callback has counted in, plus one more frame; with no cells, only the final frame
        /// is yielded.
        /// </summary>
        public IEnumerator GetDisplayCellsEnumerator()
        {
            // Clearing isHiding first lets Update resume layout while the cells appear.
            this.isHiding = false;

            var waitCount = 0;
            var waitedCount = 0;

            this.scenarioControllerList.ForEach(controller =>
            {
                waitCount++;
                controller.Display(delegate
                {
                    waitedCount++;
                });
            });

            while(waitCount > waitedCount)
            {
                yield return null;
            }

            yield return null;
        }


        /// <summary>
        /// Shows every cell without animation and lets Update resume its per-frame work.
        /// </summary>
        public void DisplayCellsImmediately()
        {
            this.isHiding = false;

            this.scenarioControllerList.ForEach(controller =>
            {
                controller.DisplayImmediately();
            });
        }


        public IEnumerator GetHideCellsEnumerator()
        {
            var waitCount = 0;
            var waitedCount = 0;

            // Set before the hide animations start, so Update stops snapping and resizing while
            // the cells leave; the routine then waits for every callback and one more frame, as
            // the display routine does.
            this.isHiding = true;
            
            this.scenarioControllerList.ForEach(controller =>
            {
                waitCount++;
                controller.Hide(delegate
                {
                    waitedCount++;
                });
            });

            while(waitCount > waitedCount)
            {
                yield return null;
            }
            
            yield return null;
        }

        
        /// <summary>
        /// Hides every cell at once with no waiting and pauses Update.
        /// </summary>
        public void HideCellsImmediately()
        {
            this.isHiding = true;
            
            this.scenarioControllerList.ForEach(controller =>
            {
                controller.HideImmediately();
            });
        }


        /// <summary>
        /// Chooses the first focus after the grid lays out: the model's current selection if there
        /// is one, otherwise the newest scenario.
        /// </summary>
        private void OnRepositionEnd()
        {
            if(this.scenarioListModel.CurrentSelectedModel != null)
            {
                this.BuildWithCurrentSelectedModel(this.scenarioListModel.CurrentSelectedModel);
            }
            else
            {
                this.SnapToNewestScenario();
            }
        }
        
        
        private void BuildWithCurrentSelectedModel(RegularScenarioViewModel scenarioModel)
        {
            var griddedRect = this.GetGriddedRects(this.uiGridGameObject);

            foreach(var rect in griddedRect)
            {
                // Each cell whose model matches is focused and moved onto the focus line at once;
                // the event below is raised even if no cell matches.
                if(rect.ScenarioModel == scenarioModel)
                {
                    rect.Focus();
                    this.SnapToWithoutAnimation(rect);
                }
            }
            
            this.SelectScenarioWithoutAnimation(scenarioModel);
        }
        
        
        private void SnapToNewestScenario()
        {
            Debug.Log("SnapToNewestScenario");
            var newestScenario = this.scenarioListModel.GetNewestScenario();
            //focusを設定
            var griddedRect = this.GetGriddedRects(this.uiGridGameObject);

            foreach(var rect in griddedRect)
            {
                if(rect.ScenarioModel == newestScenario)
                {
                    var bImmediately = true;
                    // With immediately set, the newest scenario's cell is focused and moved
                    // without easing, and StartToSnap is not raised.
                    this.SnapTo(rect, bImmediately);
                }
            }
        }

        
        private void OnClickScenarioController(GameObject go)
        {
            // The tapped cell is found from the GameObject that the Tap event passes.
            var controller = go.GetComponent<RegularScenarioCellController>();
            this.SnapTo(controller);
        }
        
    
        /// <summary>
        /// Moves the scroll view so the target cell's centre lands on CELL_CENTER and focuses the
        /// cell; the offset is purely vertical because x and z are copied from the cell.
        /// </summary>
        private void SnapTo(RegularScenarioCellController snapTarget, bool immediately = false)
        {
            isSnapping = true;

            var center = new Vector3(-uiPanel.clipOffset.x, -uiPanel.clipOffset.y, 0f);
            var snapTargetCenter = GetCenter(snapTarget.gameObject.GetComponent<UIRect>()) + center;
            var target = new Vector3(snapTargetCenter.x, this.CELL_CENTER, snapTargetCenter.z);
            var diff = target - snapTargetCenter;
            // The z of the move vector comes from the panel's local position, not from the zero z
            // of the offset.
            var d = uiPanel.gameObject.gameObject.transform.localPosition;

            // Focus is applied before any movement, so listeners learn of the new cell at the
            // start of the snap.
            snapTarget.Focus();
            this.Focus(snapTarget);
            // An offset under 0.01, or an explicit immediate request, moves the list at once and
            // clears isSnapping straight away.
            if(diff.magnitude < 0.01 || immediately)
            {
                this.isSnapping = false;
                scrollView.GetComponent<UIScrollView>().MoveRelative(new Vector3(diff.x, diff.y, d.z)); 
            }
            else
            {
                this.StartToSnap(snapTarget);
                
                var maxDuration = 0.3f;
                
                var fastestDuration = 0.01f;
                var maxDistance = 120f;
                var minDistance = 10f;

                // Duration grows linearly at 0.3 s per 120 units: an offset of 60 takes 0.15 s,
                // anything beyond 120 is capped at 0.3 s, and anything under 10 takes 0.01 s.
                var duration = maxDuration / maxDistance * diff.magnitude;

                if(diff.magnitude > maxDistance)
                {
                    duration = maxDuration;
                }
                else if(diff.magnitude < minDistance)
                {
                    duration = fastestDuration;
                }
                
                // When the ease finishes, the scroll sound plays and isSnapping is cleared, which
                // lets Update snap again.
                UIScrollViewEaseController.Begin(this.scrollView.gameObject, new Vector3(diff.x, diff.y, d.z), EasingType.EaseOutCirc, duration).onFinished = delegate{
                    DeALAudio.Instance.Play("CommonUISE", "Scroll", null);
                    this.isSnapping = false;
                };
                // OnSnapped is sent to the cell as the ease starts, not when it ends; a cell
                // without that receiver is ignored.
                snapTarget.SendMessage("OnSnapped", SendMessageOptions.DontRequireReceiver);
            }

            return;
        }
    
    
        /// <summary>
        /// Uses the same offset as SnapTo but always applies it at once, with no focus call or
        /// sound; the caller focuses the cell itself, and StartToSnap is still raised.
        /// </summary>
        private void SnapToWithoutAnimation(RegularScenarioCellController snapTarget)
        {
            this.isSnapping = true;

            var center = new Vector3(-uiPanel.clipOffset.x, -uiPanel.clipOffset.y, 0f);
            var snapTargetCenter = GetCenter(snapTarget.gameObject.GetComponent<UIRect>()) + center;
            var target = new Vector3(snapTargetCenter.x, this.CELL_CENTER, snapTargetCenter.z);
            var diff = target - snapTargetCenter;
            var d = uiPanel.gameObject.gameObject.transform.localPosition;

            scrollView.GetComponent<UIScrollView>().MoveRelative(new Vector3(diff.x, diff.y, d.z)); 
            this.isSnapping = false;
            this.StartToSnap(snapTarget);
        }
    
    
        /// <summary>
        /// Scales each cell by its vertical distance to the focus line, gives the cell within 30
        /// units the active sprite, and records whether that cell is first, last or in between for
        /// GetSnapMomentum.
        /// </summary>
        private void ResizeCellLayout(Vector3 center)
        {
            RegularScenarioCellController snapTarget = null;
            var griddedRect = this.GetGriddedRects(this.uiGridGameObject);

            uint index = 0;

            foreach(var rect in griddedRect)
            {
                // Cells with IsClick set are left as they are this frame (scale, sprite and focus)
                // and do not advance the index.
                if(rect.IsClick)
                {
                    continue;
                }
                
                var center2 = this.GetCenter(rect.gameObject.GetComponent<UIRect>()) + center;
                Vector3 target = new Vector3(center2.x, this.CELL_CENTER, center2.z);
                
                var height = 120f;
                var topMargin = 60f;
                var maxScale = 1.4f;
                var maxDistance = 380f;
                var resizable = 320f;

                var scale = 1.0f;
                
                // Every processed cell starts with the inactive sprite; only the centred one is
                // switched after the loop.
                rect.gameObject.GetComponent<UISprite>().spriteName = "ButtonMapSelectInactive";

                var cellY = center2.y - target.y;
                
                if(System.Math.Abs(cellY) < maxDistance)
                {
                    // Elliptical falloff, scale = sqrt(380² − cellY²) / 320: this gives 1.1875 on
                    // the line, 0.95 at 228 units away, and nearly zero close to 380.
                    scale = (float)System.Math.Sqrt((1 - System.Math.Pow(cellY, 2) / System.Math.Pow(maxDistance, 2)) * System.Math.Pow(maxDistance, 2)) / resizable;
                }
                else
                {
                    scale = 0.01f;
                }

                // Within 60 units, a cosine blend pulls the scale toward 1.4, peaking 30 units
                // from the line and returning to the elliptical value at 60; for example, cellY =
                // -45 gives the factor cos(-π/4) ≈ 0.71.
                if((center2 - target).magnitude < height / 2f)
                {
                    if(cellY <= 0)
                    {
                        scale = scale + (maxScale - scale) * (float)System.Math.Cos((Math.PI / (height - topMargin)) * (cellY + topMargin / 2));
                    }
                    else
                    {
                        scale = scale + (maxScale - scale) * (float)System.Math.Cos((Math.PI / (height - topMargin)) * (cellY - topMargin / 2));
                    }
                }
                
                // Within 30 units the scale is fixed at 1.4 and the cell becomes the focused one;
                // if two cells qualify, the later one gets the active sprite.
                if((center2 - target).magnitude < topMargin / 2)
                {
                    scale = maxScale;
                    snapTarget = rect;
                    if(index == 0)
                    {
                        this.currentFocus = RegularScenarioListController.FOCUS.TOP;
                    }
                    else if(index == griddedRect.Count - 1)
                    {
                        this.currentFocus = RegularScenarioListController.FOCUS.LAST;
                    }
                    else
                    {
                        this.currentFocus = RegularScenarioListController.FOCUS.MIDDLE;
                    }
                }
                else
                {
                    // Every other processed cell loses focus and gets a FocusOut event on every
                    // frame.
                    rect.FocusOut();
                    this.FocusOut(rect);
                }
                
                rect.transform.localScale = new Vector3(scale, scale, scale);

                index++;
            }
            
            if(snapTarget != null)
            {
                snapTarget.gameObject.GetComponent<UISprite>().spriteName = "ButtonMapSelectActive";
            }
        }
        
    
        /// <summary>
        /// Keeps cells within 280 units of the focus line fully opaque, hides those beyond 350, and
        /// fades the ones between along a quarter cosine (315 units gives cos(π/4) ≈ 0.71); unlike
        /// ResizeCellLayout, it includes IsClick cells.
        /// </summary>
        private void AdjustAlpha(Vector3 center)
        {
            var griddedRect = this.GetGriddedRects(this.uiGridGameObject);

            var maxCenter = 280f;
            var maxDistance = 350f;
            foreach(var rect in griddedRect)
            {
                var center2 = this.GetCenter(rect.gameObject.GetComponent<UIRect>()) + center;
                
                Vector3 target = new Vector3(center2.x, this.CELL_CENTER, center2.z);
                
                var diff = (center2 - target).magnitude;

                var alpha = 1.0f;
                
                if(diff > maxCenter)
                {
                    if(diff > maxDistance)
                    {
                        alpha = 0f;
                    }
                    else
                    {
                        alpha = (float)System.Math.Cos(Math.PI / 2 / (maxDistance - maxCenter) * (diff - maxCenter));
                    }
                }

                rect.TargetAlpha = alpha;
                rect.gameObject.GetComponent<UIWidget>().alpha = alpha;
            }            
        }


        /// <summary>
        /// Returns the cell whose centre is closest to the focus line; on a tie the earlier cell
        /// wins, and null is returned when there are no cells.
        /// </summary>
        private RegularScenarioCellController GetNearestSnapTarget(Vector3 center)
        {
            RegularScenarioCellController target = null;
            float distance = 0f;
            var griddedRect = this.GetGriddedRects(this.uiGridGameObject);
            foreach(var rect in griddedRect)
            {
                var center2 = this.GetCenter(rect.gameObject.GetComponent<UIRect>()) + center;
                
                Vector3 target2 = new Vector3(center2.x, this.CELL_CENTER, center2.z);
                
                var correctDistance = (center2 - target2).magnitude;

                if(target == null)
                {
                    target = rect;
                    distance = correctDistance;
                }
                else if(correctDistance < distance)
                {
                    target = rect;
                    distance = correctDistance;
                }
            }
            
            return target;
        }


        /// <summary>
        /// LAST is listed first, so it is the default value of currentFocus.
        /// </summary>
        private enum FOCUS{LAST, MIDDLE, TOP};
        
        
        /// <summary>
        /// Ignores its argument and returns the list handed to Initialize.
        /// </summary>
        private List<RegularScenarioCellController> GetGriddedRects(GameObject uiGridGameObject)
        {
            return this.scenarioControllerList;
        }
        

        /// <summary>
        /// Dispatches on the runtime type; any other UIRect subclass throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private Vector3 GetCenter(UIRect rect)
        {
            if(rect is UIWidget)
            {
                return GetCenter(rect as UIWidget);
            }
            
            if(rect is UIPanel)
            {
                return GetCenter(rect as UIPanel);
            }
            
            throw new ArgumentOutOfRangeException("Unknown instance!");
        }


        private Vector3 GetCenter(Vector3[] points)
        {
            var sum = Vector3.zero;
            foreach(var point in points)
            {
                sum += point;
            }
            return sum / points.Length;
        }

        
        private Vector3 GetCenter(UIWidget widget)
        {
            // drawingDimensions holds left, bottom, right and top in local space, and the
            // midpoints of these are added to the local position; for example, (-50, -20, 50, 20)
            // at local y 100 gives y 100.
            return widget.transform.localPosition + new Vector3(widget.drawingDimensions.x + (widget.drawingDimensions.z - widget.drawingDimensions.x) / 2, widget.drawingDimensions.y + (widget.drawingDimensions.w - widget.drawingDimensions.y) / 2, 0);
        }

        
        private Vector3 GetCenter(UIPanel panel)
        {
            // A panel's centre is taken to be its local position.
            return panel.transform.localPosition;
        }
    }
}
