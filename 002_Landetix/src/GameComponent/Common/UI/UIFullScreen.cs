/*
 * On Start, stretches the attached UIRect over the nearest ancestor UIRoot by anchoring all four
 * edges to it. It throws MissingComponentException when there is no UIRoot above it.
 */
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
	[RequireComponent(typeof(UIRect))]
	public class UIFullScreen : GameBehaviour
	{
		public void Start()
		{
			EnFullScreen();
		}

		/// <summary>
		/// 全画面大のRectに変更する。
		/// 上下左右のアンカーをいじるだけです。
		/// </summary>
		public void EnFullScreen()
		{
			UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject.transform);
			if (root == null)
			{
				throw new UnityEngine.MissingComponentException("Missing UIRoot");
			}

			var resizeTarget = gameObject.GetComponent<UIRect>();

			// A relative value of 1 means the root's top or right edge and 0 its bottom or left
			// edge; absolute offsets stay 0, so the edges coincide.
			resizeTarget.topAnchor = new UIRect.AnchorPoint()
				{
					target = root.gameObject.transform,
					relative = 1.0f
				};

			resizeTarget.bottomAnchor = new UIRect.AnchorPoint()
			{
				target = root.gameObject.transform,
				relative = 0.0f
			};

			resizeTarget.leftAnchor = new UIRect.AnchorPoint()
			{
				target = root.gameObject.transform,
				relative = 0.0f
			};

			resizeTarget.rightAnchor = new UIRect.AnchorPoint()
			{
				target = root.gameObject.transform,
				relative = 1.0f
			};

			// ResetAnchors makes the rect pick up the newly assigned anchor targets.
			resizeTarget.ResetAnchors();
		}
	}
}
