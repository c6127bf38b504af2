/*
 * Sizes a background widget by an adjust mode, rebuilt in Start and whenever Adjust is set;
 * ExecuteInEditMode makes Start run in the editor too. Fullscreen and Target pass the rect to
 * UIMisc.AdjustToTarget with the UI root or a chosen object. TextureSize and Custom both clear the
 * anchor, and TextureSize then makes the widget pixel perfect.
 */
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{

	[RequireComponent(typeof(UIRect))]
	[ExecuteInEditMode]
	public class UIBackground : GameBehaviour
	{
		UIRect rect;
		UIWidget widget;
		[SerializeField]
		AdjustType adjust;
		[SerializeField]
		GameObject adjustTarget;
		
		public enum AdjustType
		{
			Fullscreen,
			Target,
			TextureSize,
			Custom,
		}
		
		public UIRect Rect
		{
			get 
			{
				if (rect == null) {
					rect = GetComponent<UIRect>();
				}
				return rect;
			}
		}
		
		public UIWidget Widget
		{
			get 
			{
				if (widget == null) {
					widget = GetComponent<UIWidget>();
				}
				return widget;
			}
		}
		
		public AdjustType Adjust
		{
			get 
			{
				return adjust;
			}
			set 
			{
				adjust = value;
				Rebuild();
			}
		}
		
		// Use this for initialization
		public void Start () {
			Rebuild();
		}
		
		void Rebuild() {
			switch (adjust)
			{
			case AdjustType.Fullscreen:
				UIRoot root = UIMisc.GetUIRoot (gameObject);
				// With no UIRoot found, Fullscreen leaves the rect unchanged.
				if (root != null) {
					UIMisc.AdjustToTarget(this.Rect, root.gameObject);
				}
				break;
			case AdjustType.Target:
				UIMisc.AdjustToTarget(this.Rect, adjustTarget);
				break;
			case AdjustType.TextureSize:
				this.Rect.SetAnchor((GameObject) null);
				if (Widget != null) {
					Widget.MakePixelPerfect ();
				}
				break;
			case AdjustType.Custom:
				this.Rect.SetAnchor((GameObject) null);
				break;
			}
		}
	}
}
