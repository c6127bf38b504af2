using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.CharacterEvolution.Controller
{
    /// <summary>
    /// Moves its object along a Catmull-Rom spline through given points: the spline's parameter t
    /// runs from 0 (first point) towards targetT (1 is the last point) in the given time, and the
    /// events added for a t are called when the object passes it.
    /// </summary>
    public class CRSplineMovementController : GameBehaviour
    {
        private Vector3[] points;
        private float targetT;
        private float duration;
        private float elapsed;
        private float currentT;
        private Action onArrived;
        private readonly List<KeyValuePair<float, Action>> events = new List<KeyValuePair<float, Action>>();

        public void MoveTo(Vector3[] points, float targetT, float time, Action callback = null)
        {
            this.points = points;
            this.targetT = targetT;
            this.duration = time;
            this.elapsed = 0f;
            this.currentT = 0f;
            this.onArrived = callback;
            this.transform.position = GetPoint(points, 0f);
        }

        public void AddEventForT(float t, Action callback)
        {
            this.events.Add(new KeyValuePair<float, Action>(t, callback));
        }

        private void Update()
        {
            if (this.points == null)
            {
                return;
            }
            this.elapsed += Time.deltaTime;
            float previousT = this.currentT;
            this.currentT = this.duration > 0f ? Mathf.Min(1f, this.elapsed / this.duration) * this.targetT : this.targetT;
            this.transform.position = GetPoint(this.points, this.currentT);

            foreach (var ev in this.events.FindAll(e => e.Key > previousT && e.Key <= this.currentT))
            {
                this.events.Remove(ev);
                ev.Value();
            }
            if (this.currentT >= this.targetT)
            {
                this.points = null;
                var callback = this.onArrived;
                this.onArrived = null;
                if (callback != null)
                {
                    callback();
                }
            }
        }

        /// <summary>
        /// The point at t (0..1) of the Catmull-Rom spline through the points, the end points
        /// repeated as their own control points.
        /// </summary>
        private static Vector3 GetPoint(Vector3[] points, float t)
        {
            if (points.Length == 1)
            {
                return points[0];
            }
            int sections = points.Length - 1;
            float scaled = Mathf.Clamp01(t) * sections;
            int i = Mathf.Min(Mathf.FloorToInt(scaled), sections - 1);
            float u = scaled - i;
            Vector3 p0 = points[Mathf.Max(i - 1, 0)];
            Vector3 p1 = points[i];
            Vector3 p2 = points[i + 1];
            Vector3 p3 = points[Mathf.Min(i + 2, sections)];
            return 0.5f * ((2f * p1) + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u * u + (3f * p1 - p0 - 3f * p2 + p3) * u * u * u);
        }
    }
}
