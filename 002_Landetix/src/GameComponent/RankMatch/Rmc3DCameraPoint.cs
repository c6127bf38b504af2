using System;
using UnityEngine;

namespace Landetix.GameComponent.RankMatch
{
    /// <summary>
    /// One preset camera placement of the rank match 3D view, found by its index.
    /// </summary>
    [Serializable]
    public class Rmc3DCameraPoint
    {
        public int index;
        public Vector3 position;
        public float fov;

        /// <summary>
        /// The point between from and to at t (0 = from, 1 = to); the result has index -1.
        /// </summary>
        public static Rmc3DCameraPoint Lerp(Rmc3DCameraPoint from, Rmc3DCameraPoint to, float t)
        {
            return new Rmc3DCameraPoint
            {
                index = -1,
                position = Vector3.Lerp(from.position, to.position, t),
                fov = Mathf.Lerp(from.fov, to.fov, t),
            };
        }
    }
}
