/*
 * Moves a UIScrollView along an eased relative path. Begin attaches the component to the scroll
 * view's GameObject, or reuses an existing one, and resets its state. Each Update then computes
 * how far the content should have moved by now and applies only the difference through
 * MoveRelative. onFinished fires once, when the duration has passed.
 */
using UnityEngine;
using TeldaRel;

namespace Landetix.GameComponent.WorldMap
{
    public class UIScrollViewEaseController : GameBehaviour {
        public delegate void OnFinished();
        public OnFinished onFinished;

        EasingDelegate easingDelegate;

        GameObject go;
        Vector3 startPos;
        Vector3 deltaMoved;
        Vector3 goalPos;
        long startTime;
        float totalTime;
        bool isDone;

        // Use this for initialization
        void Start () {	
        }

        // Update is called once per frame
        void Update () {
            // A zero duration leaves the component idle: nothing moves and onFinished is never
            // called.
            if (totalTime == 0 || isDone) {
                return;
            }
            // The UnixTime difference is divided by 1000 before comparing it with totalTime. With
            // totalTime 0.5, a value of 0.25 gives a ratio of 0.5, and anything past 0.5 is
            // clamped to 1 so the move ends exactly at goalPos.
            float passedTime = (DateUtil.UnixTime() - startTime) / 1000f;
            float ratio = passedTime / totalTime;
            ratio = (ratio > 1) ? 1 : ratio;

            float newX = easingDelegate(startPos.x, goalPos.x, ratio);
            float newY = easingDelegate(startPos.y, goalPos.y, ratio);
            float newZ = easingDelegate(startPos.z, goalPos.z, ratio);

            Vector3 newPos = new Vector3(newX, newY, newZ);

            // deltaMoved holds the movement already applied, so only the increment is passed on.
            Vector3 delta = newPos - deltaMoved;

            deltaMoved += delta;
            go.GetComponent<UIScrollView>().MoveRelative(delta);

            if (passedTime >= totalTime) {
                isDone = true;
                // onFinished is reset to null by Begin, so it is only called if assigned after
                // Begin.
                if (onFinished != null) {
                    onFinished();
                }
            }
        }

        /// <summary>
        /// pos is an offset from the current content position, because startPos is always zero.
        /// Calling Begin during a running move restarts from wherever the content is now, toward
        /// the new offset.
        /// </summary>
        static public UIScrollViewEaseController Begin(GameObject go, Vector3 pos, TeldaRel.EasingType easingType, float second) {
            UIScrollViewEaseController comp = go.GetComponent<UIScrollViewEaseController>();
            if (comp == null) {
                comp = go.AddComponent<UIScrollViewEaseController>();
            }
            go.GetComponent<UIScrollView>().currentMomentum = Vector3.zero;
            comp.go = go;
            comp.deltaMoved = Vector3.zero;
            comp.isDone = false;
            comp.startPos = Vector3.zero;
            comp.goalPos = pos;
            comp.easingDelegate = easingType.GetFunction();
            comp.onFinished = null;
            comp.startTime = DateUtil.UnixTime();
            comp.totalTime = second;

            return comp;
        }
    }
}
