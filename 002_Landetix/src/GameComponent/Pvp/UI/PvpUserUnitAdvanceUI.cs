/*
 * Scrolls a background texture's UV x in step with a unit icon's horizontal screen movement. Setup
 * projects the icon's source and destination positions, given in the icon parent's local space, to
 * screen points through UnitCamera. It then pre-offsets the UV by the travel distance times
 * SlideCount. While following is on, each Update recomputes the UV x from how far the icon has
 * moved from its source point on screen. Setup must succeed, which sets IsReady, before
 * StartFollowing has any effect.
 */
using UnityEngine;
using Landetix.Model;

namespace Landetix.GameComponent.Pvp.UI
{
    public class PvpUserUnitAdvanceUI : GameBehaviour
    {
        [SerializeField]
        public UITexture BackgroundTexture;
        [SerializeField]
        public float BaseBackgroundUVRectX;
        [SerializeField]
        public Camera UnitCamera;
        [SerializeField]
        public Transform UnitIconTransform;
        [SerializeField]
        public Vector3 SourceLocalPosition;
        [SerializeField]
        public Vector3 DestinationLocalPosition;
        [SerializeField]
        public float SlideCount;
        public Vector3 SourceScreenPoint { get; private set; }
        public Vector3 DestinationScreenPoint { get; private set; }
        public Vector3 CurrentScreenPoint { get; private set; }
        public bool IsReady { get; private set; }
        public bool IsFolowing { get; private set; }
        public float SourceBackgroundUVRectX { get; private set; }
        public float ScreenWidthRateOfMovingOffset { get; private set; }
        public float BackgroundUVRectXOffset { get; private set; }

        protected void Update()
        {
            if (IsFolowing == true)
            {
                FollowUnitIcon();
            }
        }

        public void Initialize(UITexture backgroundTexture, float baseBackgroundUVRectX, float slideCount, Camera unitCamera, Transform iconTransform, Vector3 sourceLocalPosition, Vector3 destinationLocalPosition)
        {
            BackgroundTexture = backgroundTexture;
            BaseBackgroundUVRectX = baseBackgroundUVRectX;
            SlideCount = slideCount;
            UnitCamera = unitCamera;
            UnitIconTransform = iconTransform;
            SourceLocalPosition = sourceLocalPosition;
            DestinationLocalPosition = destinationLocalPosition;
            Setup();
        }

        public void Setup()
        {
            IsReady = false;

            // Without a camera or an icon no screen points can be computed, so IsReady stays false
            // and following cannot start.
            if(UnitCamera == null || UnitIconTransform == null)
            {
                return;
            }

            SourceScreenPoint = UnitCamera.WorldToScreenPoint(UnitIconTransform.parent.TransformPoint(SourceLocalPosition));
            DestinationScreenPoint = UnitCamera.WorldToScreenPoint(UnitIconTransform.parent.TransformPoint(DestinationLocalPosition));

            // The travel is expressed as a fraction of screen width, scaled by the UV width and
            // negated. Example: UV width 1, a 1000 px screen, source x 100 and destination x 600
            // give -0.5. With base 0.2 and SlideCount 1, uv x becomes (0.2 - 0.5) % 1 = -0.3,
            // because the C# float remainder keeps the sign of the dividend.
            var widthOffset = -BackgroundTexture.uvRect.width * (DestinationScreenPoint.x - SourceScreenPoint.x) / Screen.width;
            var uvRect = BackgroundTexture.uvRect;
            uvRect.x = (BaseBackgroundUVRectX + widthOffset * SlideCount) % 1.0f;
            BackgroundTexture.uvRect = uvRect;
            SourceBackgroundUVRectX = uvRect.x;

            IsReady = true;
        }

        public void StartFollowing()
        {
            if (IsReady == true)
            {
                IsFolowing = true;
            }
        }

        public void StopFollowing()
        {
            IsFolowing = false;
        }

        public void FollowUnitIcon()
        {
            if(IsFolowing == false)
            {
                return;
            }

            // The icon's world position is projected every frame, and only its horizontal screen
            // offset from SourceScreenPoint is used. Example: with UV width 1 and a 1000 px
            // screen, a move of 250 px to the right of the source lowers the UV x by 0.25 from
            // SourceBackgroundUVRectX.
            CurrentScreenPoint = UnitCamera.WorldToScreenPoint(UnitIconTransform.position);
            var offset = CurrentScreenPoint.x - SourceScreenPoint.x;
            ScreenWidthRateOfMovingOffset = offset / Screen.width;

            var uvRect = BackgroundTexture.uvRect;
            BackgroundUVRectXOffset = -ScreenWidthRateOfMovingOffset * uvRect.width;
            uvRect.x = SourceBackgroundUVRectX + BackgroundUVRectXOffset;
            BackgroundTexture.uvRect = uvRect;
        }
    }
}
