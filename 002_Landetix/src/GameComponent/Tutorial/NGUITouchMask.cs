/*
 * Blocks NGUI touches everywhere except over one target widget during a tutorial step. Initialize
 * stores the widget and loads the mask prefab. Mask then adds four prefab children under the
 * UIRoot and guards the touch manager under this class's key. Each child is anchored to the root
 * and to one edge of the widget. Unmask destroys the masks and releases that guard, and it reads
 * the list that Mask creates, so Mask must run first. Update raises WidgetDestroyed once the
 * widget reference reads as null.
 */
using UnityEngine;
using Landetix.GameComponent.Common;
using System.Collections.Generic;

namespace Landetix.GameComponent.Tutorial
{
	public class NGUITouchMask : GameBehaviour, ITutorialMask
	{
		/// <summary>
		/// Starts with an empty handler, so raising it needs no null check.
		/// </summary>
		public event System.Action WidgetDestroyed = ()=>{};
		
		private string touchManagerGuardKey = "NGUITouchMask.GuardTouchManagerKey";
		
		private UIRoot root;
		
		private GameObject widget;
		
		private int layer;
		
		private GameObject maskPrefab;
		
		private List<GameObject> maskGameObjects;
		/// <summary>
		/// Never reset, so WidgetDestroyed fires at most once per component.
		/// </summary>
		bool widgetDestroyedCalled=false;
		
		private bool currentTouchManagerState;
		private bool currentBackKeyState;

		
		void Start()
		{	
		}

		void Update()
		{
			// Unity's overloaded == also reports a destroyed widget as null, and that is what
			// triggers the event.
			if(widget==null)
			{
				if(!widgetDestroyedCalled)
				{
					this.WidgetDestroyed();
					widgetDestroyedCalled = true;
				}
				return;
			}
		
		}
		
		public void Initialize(GameObject widget)
		{
			this.widget = widget;
			maskPrefab = Resources.Load<GameObject>("Prefabs/Tutorial/MaskWidget");
		}
		
		public Vector3 GetMaskedCenter()
		{
			return widget.transform.position;
		}
		
		public void Mask(GameObject rootGameObject)
		{
			// rootGameObject must carry a UIRoot; the Create*Mask methods read root and layer from
			// here.
			this.root = rootGameObject.GetComponent<UIRoot>();
			this.layer = root.gameObject.layer;
			
			CreateMaskColliders();
			
			TurnOffTouchManager();
		}
		
		private void TurnOffTouchManager()
		{
			TouchGuardManager.GuardTouchManager(this.touchManagerGuardKey);
		}
		
		public void Unmask()
		{
			foreach(var mask in maskGameObjects)
			{
				Destroy(mask);
			}
			
			root = null;
			
			// The always-true predicate empties the list; the Destroy calls above take effect at
			// the end of the frame.
			maskGameObjects.RemoveAll(
			delegate(GameObject mask)
			{
				return true;
			});
			
			TouchGuardManager.UnguardTouchManager(this.touchManagerGuardKey);
		}
		
		private void CreateMaskColliders()
		{
			maskGameObjects = new List<GameObject>();
			
			CreateLeftMask();
			CreateRightMask();
			CreateTopMask();
			CreateBottomMask();
		}
		
		private void CreateLeftMask()
		{
			// The left mask spans the root, except that its right edge is anchored at relative 0
			// of the widget, which is the widget's left edge. The other three masks follow the
			// same pattern on their own sides.
			var leftMask = NGUITools.AddChild(root.gameObject, maskPrefab);
			leftMask.layer = layer;
			
			maskGameObjects.Add(leftMask);
			var widget = leftMask.GetComponent<UIWidget>();
			
			widget.SetAnchor(this.root.gameObject);
			
			// Keeps each box collider sized to the anchored area, so touches are caught across the
			// whole covered region.
			widget.autoResizeBoxCollider = true;
			widget.rightAnchor.target = this.widget.transform;
			widget.rightAnchor.relative = 0.0f;
			// Resetting and then updating the anchors applies the new target at once.
			widget.ResetAnchors();
			widget.UpdateAnchors();
		}
		
		private void CreateRightMask()
		{
			var rightMask = NGUITools.AddChild(root.gameObject, maskPrefab);
			rightMask.layer = layer;
			
			maskGameObjects.Add(rightMask);
			var widget = rightMask.GetComponent<UIWidget>();
			
			widget.SetAnchor(this.root.gameObject);
			widget.autoResizeBoxCollider = true;
			widget.leftAnchor.target = this.widget.transform;
			// Relative 1 is the widget's right edge, so this mask begins where the widget ends.
			widget.leftAnchor.relative = 1.0f;
			widget.ResetAnchors();
			widget.UpdateAnchors();
		}
		
		private void CreateTopMask()
		{
			var topMask = NGUITools.AddChild(root.gameObject, maskPrefab);
			topMask.layer = layer;
			
			maskGameObjects.Add(topMask);
			var widget = topMask.GetComponent<UIWidget>();
			
			widget.SetAnchor(this.root.gameObject);
			widget.autoResizeBoxCollider = true;
			widget.bottomAnchor.target = this.widget.transform;
			// The bottom edge sits at the widget's top (relative 1), so this mask covers
			// everything above the widget.
			widget.bottomAnchor.relative = 1.0f;
			widget.ResetAnchors();
			widget.UpdateAnchors();
		}
		
		private void CreateBottomMask()
		{
			var bottomMask = NGUITools.AddChild(root.gameObject, maskPrefab);
			bottomMask.layer = layer;
			
			maskGameObjects.Add(bottomMask);
			var widget = bottomMask.GetComponent<UIWidget>();
			
			widget.SetAnchor(this.root.gameObject);
			widget.autoResizeBoxCollider = true;
			widget.topAnchor.target = this.widget.transform;
			// The top edge sits at the widget's bottom (relative 0), so this mask covers
			// everything below the widget.
			widget.topAnchor.relative = 0.0f;
			widget.ResetAnchors();
			widget.UpdateAnchors();
		}
	}
}
