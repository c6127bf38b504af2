using System;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
	public static class UIScrollViewExtension
	{
		/// <summary>
		/// Scrolls to the drag amounts (0 shows the left or top edge, 1 the right or bottom): at
		/// once without tweenOption, else through an iTween on the scroll view's object that takes
		/// tweenOption's settings ("time", "easetype", ...). callback runs once it is there.
		/// </summary>
		public static void ScrollToDragAmount(this UIScrollView scrollView, Vector2 dragAmount, Hashtable tweenOption, Action callback)
		{
			if (tweenOption == null)
			{
				scrollView.SetDragAmount(dragAmount.x, dragAmount.y, true);
				if (callback != null) { callback(); }
				return;
			}

			Hashtable args = new Hashtable(tweenOption);
			args["from"] = GetDragAmount(scrollView);
			args["to"] = dragAmount;
			args["onupdate"] = (Action<object>)(value =>
			{
				Vector2 amount = (Vector2)value;
				scrollView.SetDragAmount(amount.x, amount.y, true);
			});
			args["oncomplete"] = (Action)(() =>
			{
				if (callback != null) { callback(); }
			});
			iTween.ValueTo(scrollView.gameObject, args);
		}

		/// <summary>
		/// Where the window is now, in the drag amounts that SetDragAmount takes.
		/// </summary>
		private static Vector2 GetDragAmount(UIScrollView scrollView)
		{
			UIPanel panel = scrollView.panel;
			Bounds bounds = scrollView.bounds;
			Vector4 clip = panel.finalClipRegion;
			Vector2 soft = panel.clipping == UIDrawCall.Clipping.SoftClip ? panel.clipSoftness : Vector2.zero;
			float left = bounds.min.x + clip.z * 0.5f - soft.x;
			float right = bounds.max.x - clip.z * 0.5f + soft.x;
			float bottom = bounds.min.y + clip.w * 0.5f - soft.y;
			float top = bounds.max.y - clip.w * 0.5f + soft.y;
			return new Vector2(Mathf.InverseLerp(left, right, clip.x), Mathf.InverseLerp(top, bottom, clip.y));
		}
	}
}
