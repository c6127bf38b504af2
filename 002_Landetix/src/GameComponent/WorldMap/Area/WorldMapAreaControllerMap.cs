/*
 * Tracks which scenario area is shown and swaps areas one at a time, so the previous area fades
 * out before the next fades in. currentState records whether the latest request was a show or a
 * hide. That lets a running ShowEnumerator stop if Hide is called while it waits. The Map property
 * can replace the dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Model.Scenario;
using UnityEngine;

namespace Landetix.GameComponent.WorldMap.Area
{
    public class WorldMapAreaControllerMap
    {
        private Dictionary<uint, WorldMapAreaController> map;
        private WorldMapAreaController currentActiveController;

        private State currentState = State.Hide;

        public WorldMapAreaControllerMap(Dictionary<uint, WorldMapAreaController> map)
        {
            this.map = map;
            this.currentActiveController = null;
        }

        public Dictionary<uint, WorldMapAreaController> Map
        {
            get { return this.map; }
            set { this.map = value; }
        }

        /// <summary>
        /// Example: with area A shown, ShowEnumerator(B) makes B current and waits for A to fade.
        /// If ShowEnumerator(C) starts meanwhile, B's run sees C as current and only calls its
        /// callback, while C's run shows C. An unknown ID sets the current controller to null, so
        /// the previous area is hidden and nothing is shown.
        /// </summary>
        public IEnumerator ShowEnumerator(uint ID, Action callback = null)
        {
            var waitCount = 0;
            var waitedCount = 0;

            this.currentState = State.Show;

            var previousController = this.currentActiveController;
            this.currentActiveController = GetByID(ID);
            var targetController = this.currentActiveController;

            if (previousController != null)
            {
                ++waitCount;
                previousController.Hide(() =>
                {
                    ++waitedCount;
                });
            }

            while (waitedCount < waitCount)
            {
                yield return null;
            }

            // A later show replaced the area while waiting; that show hides and shows instead.
            if (this.currentActiveController == null || this.currentActiveController != targetController)
            {
                if (callback != null)
                {
                    callback();
                }
                yield break;
            }

            //非アクティブになった場合は、toggle
            if (this.currentState == State.Hide)
            {
                if (callback != null)
                {
                    callback();
                }
                yield break;
            }

            ++waitCount;
            this.currentActiveController.Show(() => ++waitedCount);


            while (waitedCount < waitCount)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }

        }

        /// <summary>
        /// The current controller stays set, so a later ShowEnumerator hides it again before
        /// showing the next area.
        /// </summary>
        public void Hide(Action callback = null)
        {
            this.currentState = State.Hide;

            if (this.currentActiveController == null)
            {
                if (callback != null)
                {
                    callback();
                }
                return;
            }

            this.currentActiveController.Hide(callback);
        }

        /// <summary>
        /// Returns null for an ID that is missing from the map instead of throwing.
        /// </summary>
        private WorldMapAreaController GetByID(uint ID)
        {
            if (this.map.ContainsKey(ID) == false)
            {
                return null;
            }
            return this.map[ID];
        }

        private enum State
        {
            Show = 1,
            Hide = 2,
        }

    }
}
