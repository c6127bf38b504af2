/*
 * Snaps an NGUI scroll view so that one child of its grid is centred in the panel, after a drag,
 * after a flick or on request. Start takes the first child that carries a UIGrid or a
 * UIScrollableGrid, and that object's children become the snap targets; the list is re-read
 * whenever the grid repositions and is broadcast through GriddedComponentUpdated. When a drag
 * ends, a stored flick picks the closest target lying against the flick direction from the last
 * snapped target. Without a flick, the target nearest the view centre is chosen, or an interrupted
 * spring is resumed. SnapTo either moves the panel directly or starts a SpringPanel whose finish
 * raises Snapped, while Update raises SnapTargetUpdated whenever the nearest target changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TeldaRel;
using Landetix.GameComponent.Common.Sound;
using Landetix.Library;

namespace Landetix.GameComponent.Common.UI
{
	[RequireComponent(typeof(UIScrollView))]
	[AddComponentMenu("NGUI/Interaction/Scroll View Snapper")]
	public class UIScrollViewSnapper : GameBehaviour
	{
		/// <summary>
		/// Events start with empty handlers so they can be raised without null checks.
		/// </summary>
		public event Action<int, int> Snapped = (int a, int b) => { };
		public event Action<int, int> SnapTargetUpdated = (int a, int b) => { };
		public event Action FlickSnapStarted = () => { };
		public event Action SnapToStarted = () => { };
		public event Action<IList<UIRect>> GriddedComponentUpdated = (IList<UIRect> a) => { };

		UIScrollView uiScrollView;
		GameObject uiGridGameObject;
		UIGrid uiGrid;
		UIScrollableGrid uiScrollableGrid;
		UIPanel uiPanel;

		/// <summary>
		/// The base from which a flick looks for the next target.
		/// </summary>
		UIRect lastSnappedTarget;
		UIRect snapTarget;
		/// <summary>
		/// Set from outside through SetFlick, used by the next DragFinished and then cleared.
		/// </summary>
		Vector3? flick;
		/// <summary>
		/// Parameters of the spring in progress, kept so that DragFinished can restart it. The
		/// spring's finish callback resets this to null.
		/// </summary>
		SnapInfo snapping;

		IList<UIRect> griddedRects;

		[SerializeField]
		float springStrength = 13f;

		/// <summary>
		/// Distance in panel local units under which a running spring is treated as arrived and the
		/// scroll momentum is dropped.
		/// </summary>
		[SerializeField]
		float zeroMomentumThreshold = 20f;

		/// <summary>
		/// The IDs of the pages, in grid order, set by the deck editor; nothing shows the snapper
		/// reading them, so it does not.
		/// </summary>
		public IList<byte> EnableIDs { get; set; }

		/// <summary>
		/// Filled lazily on first read. Assigning it raises GriddedComponentUpdated with the new
		/// list.
		/// </summary>
		public IList<UIRect> GriddedRects
		{
			get 
			{ 
				if (griddedRects == null)
				{
					UpdateGriddedComponent();
				}
				
				return griddedRects;
			}

			private set
			{
				griddedRects = value;
				GriddedComponentUpdated(griddedRects);
			}
		}

		public UIRect CurrentSnapTarget
		{
			get { return snapTarget; }
		}

		public int Count
		{
			get { return GriddedRects.Count; }
		}
		
		/// <summary>
		/// True while a spring is active, or while the panel is at least 1 unit away from the
		/// position that centres the nearest target. False when there are no targets. For
		/// horizontal or vertical movement only the scrolling axis is compared.
		/// </summary>
		public bool IsSnapping 
		{
			get 
			{  
				var springPanel = uiScrollView.gameObject.GetComponent<SpringPanel>();
				if (springPanel != null && springPanel.enabled)
				{
					return true;
				}

				var nearestRect = GetNearestSnapTarget();
				if (nearestRect == null)
				{
					return false;
				}

				var panelPos = uiPanel.transform.localPosition;
				// Negating the target's centre plus the grid offset gives the panel position at
				// which that centre falls on the panel origin.
				var targetPos = -(GetCenter(nearestRect) + uiGridGameObject.transform.localPosition);

				if (uiScrollView.movement == UIScrollView.Movement.Horizontal)
				{
					targetPos.y = panelPos.y;
				}
				else if (uiScrollView.movement == UIScrollView.Movement.Vertical)
				{
					targetPos.x = panelPos.x;
				}


				return 1f <= (panelPos - targetPos).magnitude;
			} 
		}

		void Awake()
		{
			Validator.HasComponent<UIScrollView>(gameObject);
			Validator.HasComponent<UIPanel>(gameObject);
		}

		void Start()
		{
			uiScrollView = gameObject.GetComponent<UIScrollView>();
			uiScrollView.onDragFinished += DragFinished;

			uiPanel = gameObject.GetComponent<UIPanel>();

			// Stops at the first child that has either grid type. If no child has one,
			// uiGridGameObject stays null.
			foreach(Transform child in gameObject.transform)
			{
				var grid = child.gameObject.GetComponent<UIGrid>();
				var scrollable = child.gameObject.GetComponent<UIScrollableGrid>();

				if(grid != null)
				{
					uiGrid = grid;
					uiGridGameObject = grid.gameObject;
					uiGrid.onReposition += UpdateGriddedComponent;
					break;
				}
				else if (scrollable != null)
				{
					uiScrollableGrid = scrollable;
					uiGridGameObject = scrollable.gameObject;
					uiScrollableGrid.onReposition += UpdateGriddedComponent;
					break;
				}
			}
		}

		void Update()
		{
			// SpringPanelで移動完了したときに、慣性のキャンセルをする
			var springPanel = gameObject.GetComponent<SpringPanel>();
			// Once the spring is within the threshold, momentum is zeroed and the scroll view's
			// drag-finished handlers are invoked, including DragFinished below.
			if (springPanel != null && springPanel.enabled)
			{
				var currentPanelPosition = uiScrollView.gameObject.transform.localPosition;
				var targetPanelPosition = springPanel.target;

				var distance = (currentPanelPosition - targetPanelPosition).magnitude;
				if (distance <= zeroMomentumThreshold)
				{
					uiScrollView.currentMomentum = Vector3.zero;
					uiScrollView.onDragFinished();
				}
			}

			// 次の目的地を算出し、変更された場合のみeventを発火する
			var nearestRect = GetNearestSnapTarget();
			if (snapTarget != nearestRect)
			{
				snapTarget = nearestRect;
				// IndexOf gives -1 when the list is empty and the nearest target is null.
				SnapTargetUpdated(GriddedRects.Count, GriddedRects.IndexOf(nearestRect));
			}
		}

		void OnDestroy()
		{
			uiScrollView.onDragFinished -= DragFinished;

			if(uiGrid != null)
			{
				uiGrid.onReposition -= UpdateGriddedComponent;
			}

			if(uiScrollableGrid != null)
			{
				uiScrollableGrid.onReposition -= UpdateGriddedComponent;
			}
		}

		public void SetFlick(Vector2? delta)
		{
			flick = delta.HasValue ? new Vector3(delta.Value.x, delta.Value.y, 0) : (Vector3?)null;
		}

		/// <summary>
		/// Throws when the index is not below the number of targets.
		/// </summary>
		public void SnapTo(uint index, bool immediately = false, Action callback = null)
		{
			var rects = GriddedRects;

			if(rects.Count <= index)
			{
				throw new ArgumentOutOfRangeException("index out of gridded components! rects: " + rects.Count + ", index: " + index);
			}

			SnapTo(rects[(int)index], immediately, callback);
		}

		public void SnapTo(UIRect snapTarget, bool immediately = false, Action callback = null)
		{
			var panelPos = uiPanel.transform.localPosition;
			var targetPos = -(GetCenter(snapTarget) + uiGridGameObject.transform.localPosition);

			if (uiScrollView.movement == UIScrollView.Movement.Horizontal)
			{
				targetPos.y = panelPos.y;
			}
			else if (uiScrollView.movement == UIScrollView.Movement.Vertical)
			{
				targetPos.x = panelPos.x;
			}

			// Recorded before the membership check below, which throws if the rect is not one of
			// the gridded targets.
			lastSnappedTarget = snapTarget;

			var griddedRects = GriddedRects;
			var snappedIndex = 0;

			var isExists = false;
			foreach(var rect in griddedRects)
			{
				if (rect == snapTarget)
				{
					isExists = true;
					break;
				}

				snappedIndex++;
			}

			if(!isExists)
			{
				throw new Exception("snapTarget is not one of the children of UIGrid!");
			}

			SnapToStarted();

			if (immediately)
			{
				// Moving the panel by diff and the clip offset by -diff shifts the content while
				// the clipped area stays in place on screen.
				uiPanel.gameObject.transform.localPosition = targetPos;

				var diff = targetPos - panelPos;
				
				var offset = uiPanel.clipOffset;
				offset.x -= diff.x;
				offset.y -= diff.y;

				uiPanel.clipOffset = offset;

				// 通知
				Snapped(griddedRects.Count, snappedIndex);

				if(callback != null)
				{
					callback();
				}
			}
			else
			{
				// The swipe sound plays only for moves of at least 1 unit.
				const float soundThreashold = 1f;

				var displacement = panelPos - targetPos;
				if (soundThreashold <= displacement.magnitude)
				{
					Singleton<DeALAudio>.Instance.Play("CommonUISE", "Swipe", null);
				}

				var springPanel = SpringPanel.Begin(uiPanel.gameObject, targetPos, springStrength);

				SpringPanel.OnFinished myCallback = null;
				myCallback = () =>
				{
					// 通知
					Snapped(griddedRects.Count, snappedIndex);

					// The callback removes itself, so it fires once per snap.
					springPanel.onFinished -= myCallback;

					if (callback != null)
					{
						callback();
					}

					// 慣性スクロール記録から消しておく
					snapping = null;
				};
				// Plain assignment replaces any finish handler left by an earlier snap.
				springPanel.onFinished = myCallback;

				snapping = new SnapInfo
				{
					Target = uiPanel.gameObject,
					Position = targetPos,
					Strength = springStrength,
					Callback = myCallback
				};
			}
		}
		
		/// <summary>
		/// The position is in grid content coordinates. The recorded target and the reported index
		/// come from the rect nearest that position, so nothing is thrown for a point between
		/// targets.
		/// </summary>
		public void SnapTo(Vector3 snapTargetPosition, bool immediately = false, Action callback = null)
		{
			var panelPos = uiPanel.transform.localPosition;
			var targetPos = -(snapTargetPosition + uiGridGameObject.transform.localPosition);

			if (uiScrollView.movement == UIScrollView.Movement.Horizontal)
			{
				targetPos.y = panelPos.y;
			}
			else if (uiScrollView.movement == UIScrollView.Movement.Vertical)
			{
				targetPos.x = panelPos.x;
			}

			lastSnappedTarget = GetNearestSnapTarget(snapTargetPosition);

			SnapToStarted();

			if (immediately)
			{
				uiPanel.gameObject.transform.localPosition = targetPos;

				var diff = targetPos - panelPos;
				
				var offset = uiPanel.clipOffset;
				offset.x -= diff.x;
				offset.y -= diff.y;

				uiPanel.clipOffset = offset;

				// 通知
				Snapped(griddedRects.Count, GriddedRects.IndexOf(GetNearestSnapTarget(snapTargetPosition)));

				if(callback != null)
				{
					callback();
				}
			}
			else
			{
				const float soundThreashold = 1f;

				var displacement = panelPos - targetPos;
				if (soundThreashold <= displacement.magnitude)
				{
					Singleton<DeALAudio>.Instance.Play("CommonUISE", "Swipe", null);
				}

				var springPanel = SpringPanel.Begin(uiPanel.gameObject, targetPos, springStrength);

				SpringPanel.OnFinished myCallback = null;
				myCallback = () =>
				{
					// 通知
					Snapped(griddedRects.Count, GriddedRects.IndexOf(GetNearestSnapTarget(snapTargetPosition)));

					springPanel.onFinished -= myCallback;

					if (callback != null)
					{
						callback();
					}

					// 慣性スクロール記録から消しておく
					snapping = null;
				};
				springPanel.onFinished = myCallback;

				snapping = new SnapInfo
				{
					Target = uiPanel.gameObject,
					Position = targetPos,
					Strength = springStrength,
					Callback = myCallback
				};
			}
		}
		
		/// <summary>
		/// Public entry for re-reading the grid's children after they change.
		/// </summary>
		public void OnGriddedComponentUpdated()
		{
			UpdateGriddedComponent();
		}
 
		/// <summary>
		/// Without a recorded last snap, the flick base is the target nearest the panel origin. A
		/// flick that finds no target in its direction leaves the panel where it is.
		/// </summary>
		void DragFinished()
		{
			if(flick != null && flick.HasValue)
			{
				var flickTarget = GetNextSnapTarget(GetLastSnappedTarget(), flick.Value);
				if(flickTarget != null)
				{
					SnapTo(flickTarget);

					// ページ移動が発火されたら、eventをfireする
					FlickSnapStarted();
				}
			}
			else
			{
				// ドラッグ直後の動きをサポートする
				if (snapping == null)
				{
					var nearestTarget = GetNearestSnapTarget();
					if(nearestTarget != null)
					{
						SnapTo(nearestTarget);
					}
				}
				else
				{
					// Resumes the stored snap toward the same position, with the same finish
					// callback.
					var next = SpringPanel.Begin(snapping.Target, snapping.Position, snapping.Strength);
					next.onFinished = snapping.Callback;
				}
			}

			flick = null;
		}

		void UpdateGriddedComponent()
		{
			GriddedRects = GetComponentsInItsOwnChildren<UIRect>(uiGridGameObject);
		}

		Vector3 GetCenter(Vector3[] points)
		{
			var center = Vector3.zero;
			foreach (var p in points)
			{
				center += p;
			}
			return center / points.Length;
		}

		/// <summary>
		/// Only widgets and panels are handled. Any other UIRect type throws.
		/// </summary>
		Vector3 GetCenter(UIRect rect)
		{
			if(rect is UIWidget)
			{
				return GetCenter(rect as UIWidget);
			}
			else if(rect is UIPanel)
			{
				return GetCenter(rect as UIPanel);
			}

			throw new ArgumentOutOfRangeException("Unknown instance!");
		}

		/// <summary>
		/// Adds the midpoint of drawingDimensions (left, bottom, right, top) to the local position.
		/// Example: dimensions (0, 0, 100, 40) give an offset of (50, 20).
		/// </summary>
		Vector3 GetCenter(UIWidget widget)
		{			
			return widget.transform.localPosition +
				new Vector3(widget.drawingDimensions.x + (widget.drawingDimensions.z - widget.drawingDimensions.x) / 2, widget.drawingDimensions.y + (widget.drawingDimensions.w - widget.drawingDimensions.y) / 2, 0);
		}

		Vector3 GetCenter(UIPanel panel)
		{
			return panel.transform.localPosition;
		}

		/// <summary>
		/// A candidate qualifies when its direction from the base lies within 60 degrees of the
		/// reverse of the displacement (dot product of at least 0.5), and the closest qualifying
		/// candidate wins. Example: a leftward flick selects the nearest target to the right of the
		/// base.
		/// </summary>
		UIRect GetNextSnapTarget(UIRect baseRect, Vector3 displacement)
		{
			UIRect target = null;
			float distance = 0;

			var rects = GriddedRects;
			foreach (var r in rects)
			{
				var angle = Vector3.Dot((-displacement).normalized, (GetCenter(r) - GetCenter(baseRect)).normalized);
				var distance_ = (GetCenter(r) - GetCenter(baseRect)).magnitude;

				if (r != baseRect && 0.5f <= angle && angle <= 1)
				{
					if (target == null || distance_ < distance)
					{
						target = r;
						distance = distance_;
					}
				}
			}


			return target;
		}

		UIRect GetNearestSnapTarget()
		{
			// The visible centre in panel space is the clip offset plus the base clip region's
			// centre.
			var center = new Vector3(uiPanel.clipOffset.x + uiPanel.baseClipRegion.x,
				uiPanel.clipOffset.y + uiPanel.baseClipRegion.y, 0);

			return GetNearestSnapTarget(center);
		}

		/// <summary>
		/// Measures in grid space by subtracting the grid's offset from the point. On equal
		/// distances the earlier rect is kept, and an empty list gives null.
		/// </summary>
		UIRect GetNearestSnapTarget(Vector3 center)
		{
			UIRect target = null;
			float distance = 0;

			foreach (var r in GriddedRects)
			{
				var distance_ = (GetCenter(r) - (center - uiGridGameObject.transform.localPosition)).magnitude;

				if (target == null)
				{
					target = r;
					distance = distance_;
				}
				else if (distance_ < distance)
				{
					target = r;
					distance = distance_;
				}
			}

			return target;
		}

		UIRect GetLastSnappedTarget()
		{
			if (lastSnappedTarget == null)
			{
				lastSnappedTarget = GetNearestSnapTarget(Vector3.zero);
			}

			return lastSnappedTarget;
		}

		/// <summary>
		/// Everything needed to call SpringPanel.Begin again for an interrupted snap.
		/// </summary>
		class SnapInfo
		{
			public GameObject Target { get; set; }
			public Vector3 Position { get; set; }
			public float Strength { get; set; }
			public SpringPanel.OnFinished Callback { get; set; }
        }
		
	}
}
