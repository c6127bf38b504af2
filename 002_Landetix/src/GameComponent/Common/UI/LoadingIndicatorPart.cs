/*
 * Positions a loading indicator. Initialize points the NGUI anchor at one side of a given
 * container, then moves the inner widget by half its own size toward the centre along each
 * anchored axis. The anchor side and the offset both come from the same LoadingIndicatorAnchorPos
 * value, through two parallel switches, so a new enum value has to be added to both. A value
 * neither switch lists falls back to Center with no offset.
 */
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
    public class LoadingIndicatorPart : GameBehaviour
    {
        /// <summary>
        /// Anchor whose side and container are rewritten on every Initialize call.
        /// </summary>
        [SerializeField]
        private UIAnchor indicatorAnchor;
        
        /// <summary>
        /// Widget that is moved by the computed offset; its width and height also set how large
        /// that offset is.
        /// </summary>
        [SerializeField]
        private UIWidget offsetWidget;
        
        public void Initialize(LoadingIndicatorAnchorPos anchorPos, GameObject container, Vector3 positionAdjustment)
        {
            indicatorAnchor.side = this.GetCorrespondingSide(anchorPos);
            indicatorAnchor.container = container;
            // The offset is recomputed from the widget's current size, so Initialize must run once
            // that size is final; positionAdjustment is added on top, e.g. TopRight on a 100x40
            // widget with adjustment (0,-10,0) gives (-50,-30,0).
            offsetWidget.transform.localPosition = this.GetCorrespondingLocalPosition(anchorPos) + positionAdjustment;
        }
        
        private UIAnchor.Side GetCorrespondingSide(LoadingIndicatorAnchorPos anchorPos)
        {
            switch (anchorPos) {
                case LoadingIndicatorAnchorPos.Bottom:
                    return UIAnchor.Side.Bottom;
                case LoadingIndicatorAnchorPos.BottomLeft:
                    return UIAnchor.Side.BottomLeft;
                case LoadingIndicatorAnchorPos.BottomRight:
                    return UIAnchor.Side.BottomRight;
                case LoadingIndicatorAnchorPos.Center:
                    return UIAnchor.Side.Center;
                case LoadingIndicatorAnchorPos.Left:
                    return UIAnchor.Side.Left;
                case LoadingIndicatorAnchorPos.Right:
                    return UIAnchor.Side.Right;
                case LoadingIndicatorAnchorPos.Top:
                    return UIAnchor.Side.Top;
                case LoadingIndicatorAnchorPos.TopLeft:
                    return UIAnchor.Side.TopLeft;
                case LoadingIndicatorAnchorPos.TopRight:
                    return UIAnchor.Side.TopRight;
            }
            
            return UIAnchor.Side.Center;
        }
        
        /// <summary>
        /// Left-side positions get +halfWidth, right-side -halfWidth, bottom +halfHeight and top
        /// -halfHeight; centred axes stay 0.
        /// </summary>
        private Vector3 GetCorrespondingLocalPosition(LoadingIndicatorAnchorPos anchorPos)
        {
            var halfWidth = offsetWidget.width / 2f;
            var halfHeight = offsetWidget.height / 2f;
            
            switch (anchorPos) {
                case LoadingIndicatorAnchorPos.Bottom:
                    return new Vector3(0f, halfHeight, 0f);
                case LoadingIndicatorAnchorPos.BottomLeft:
                    return new Vector3(halfWidth, halfHeight, 0f);
                case LoadingIndicatorAnchorPos.BottomRight:
                    return new Vector3(-halfWidth, halfHeight, 0f);
                case LoadingIndicatorAnchorPos.Center:
                    return new Vector3(0f, 0f, 0f);
                case LoadingIndicatorAnchorPos.Left:
                    return new Vector3(halfWidth, 0f, 0f);
                case LoadingIndicatorAnchorPos.Right:
                    return new Vector3(-halfWidth, 0f, 0f);
                case LoadingIndicatorAnchorPos.Top:
                    return new Vector3(0f, -halfHeight, 0f);
                case LoadingIndicatorAnchorPos.TopLeft:
                    return new Vector3(halfWidth, -halfHeight, 0f);
                case LoadingIndicatorAnchorPos.TopRight:
                    return new Vector3(-halfWidth, -halfHeight, 0f);
            }
            return new Vector3(0f, 0f, 0f);
        }
    }
}
