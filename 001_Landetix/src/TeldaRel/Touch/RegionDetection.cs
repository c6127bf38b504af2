using UnityEngine;

namespace TeldaRel.Touch
{
    /// <summary>
    /// The part of the screen a sensor listens to: where Camera (or the main camera) sees Collider.
    /// Without a collider, the whole screen.
    /// </summary>
    public class RegionDetection
    {
        public Collider Collider { get; set; }

        public Camera Camera { get; set; }

        public bool Contains(Vector2 screenPoint)
        {
            if (this.Collider == null)
            {
                return true;
            }
            Camera camera = this.Camera != null ? this.Camera : Camera.main;
            RaycastHit hit;
            return camera != null && this.Collider.Raycast(camera.ScreenPointToRay(screenPoint), out hit, float.PositiveInfinity);
        }
    }
}
