/*
 * Anchors the left footer items either at their editor offsets or at offsets shrunk by
 * SmallScaleRate, the same rate the go-to-city button applies to its own size. Initialize must
 * record the right and top offsets before either scale method runs.
 */
using Landetix.GameComponent.Common;
using UnityEngine;

namespace Landetix.GameComponent.Hud
{
	public class FooterLeftItemsController : GameBehaviour
	{
		[SerializeField]
		private UIWidget leftItemsAnchorWidget;

		public const float SmallScaleRate = 0.8666667f;

		public void Initialize()
		{
			defaultRightAnchor = leftItemsAnchorWidget.rightAnchor.absolute;
			defaultTopAnchor = leftItemsAnchorWidget.topAnchor.absolute;

			// The cast truncates toward zero, so a right offset of -30 becomes -26.
			smallRightAnchor = (int)(defaultRightAnchor * SmallScaleRate);
			smallTopAnchor = (int)(defaultTopAnchor * SmallScaleRate);

			SetDefaultScale ();
		}

		private int defaultRightAnchor;
		private int defaultTopAnchor;
		private int smallRightAnchor;
		private int smallTopAnchor;

		public void SetSmallScale()
		{
			leftItemsAnchorWidget.rightAnchor.absolute = smallRightAnchor;
			leftItemsAnchorWidget.topAnchor.absolute = smallTopAnchor;
			// Resetting and then updating the anchors moves the widget to the new offsets now, not
			// on a later anchor update.
			leftItemsAnchorWidget.ResetAnchors ();
			leftItemsAnchorWidget.UpdateAnchors ();
		}

		public void SetDefaultScale()
		{
			leftItemsAnchorWidget.rightAnchor.absolute = defaultRightAnchor;
			leftItemsAnchorWidget.topAnchor.absolute = defaultTopAnchor;
			leftItemsAnchorWidget.ResetAnchors ();
			leftItemsAnchorWidget.UpdateAnchors ();
		}
	}
}
