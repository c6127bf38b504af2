/*
 * Snapshots the active flag, local position, local scale, anchoring and alpha of this object and
 * every descendant, and can put the hierarchy back to that snapshot later. Awake takes the first
 * snapshot; Store takes a new one, and Reset walks the same tree and restores it. Both walks are
 * recursive and depth-first, and they share the States map keyed by each GameObject's instance ID.
 * A restore can only bring back objects that were present during a Store call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.GameComponent.CharacterReinforce
{
    public class PropertyResetter : GameBehaviour
    {
        // Private Structures
        private struct State
        {
            public bool isActive;

            public bool isAnchored;
            public Vector3 localPosition;
            public Vector3 localScale;

            public float alpha;

            public override string ToString()
            {
                return string.Format("[State] isActive: {0}, isAnchored: {1}, localPosition: {2}, localScale: {3}, alpha: {4}", isActive, isAnchored, localPosition, localScale, alpha);
            }
        }

        // Private Fields
        private IDictionary<int, State> States = new Dictionary<int, State>();

        // Public Constructors
        public PropertyResetter()
        {
        }

        // Public Methods and Operators
        private void Awake()
        {
            this.Store(this.gameObject.transform);
        }

        /// <summary>
        /// Restores the snapshot over the whole hierarchy under this object.
        /// </summary>
        public void Reset()
        {
            this.Restore(this.gameObject.transform);
        }

        /// <summary>
        /// Retakes the snapshot, so later Reset calls return to this point instead of the Awake
        /// state.
        /// </summary>
        public void Store()
        {
            this.Store(this.gameObject.transform);
        }

        // Private Methods
        private void Store(Transform parent)
        {
            State state = new State();
            state.isAnchored = false;

            var widget = parent.gameObject.GetComponent<UIWidget>();
            if (widget != null)
            {
                state.alpha = widget.alpha;
                state.isAnchored = widget.isAnchored;
            }

            // The panel is read after the widget, so if an object has both, the panel's alpha and
            // anchoring are the ones recorded.
            var panel = parent.gameObject.GetComponent<UIPanel>();
            if (panel != null)
            {
                state.alpha = panel.alpha;
                state.isAnchored = panel.isAnchored;
            }

            state.isActive = parent.gameObject.activeSelf;
            state.localPosition = parent.localPosition;
            state.localScale = parent.localScale;

            States[parent.gameObject.GetInstanceID()] = state;

            // Recurses into every child, including inactive ones, so the whole subtree is
            // captured.
            foreach (Transform child in parent)
            {
                this.Store(child);
            }
        }

        private void Restore(Transform parent)
        {
            var hashCode = parent.gameObject.GetInstanceID();
            // Objects created after the last Store have no entry and are left untouched, but the
            // loop below still recurses into their children.
            if (States.ContainsKey(hashCode))
            {
                var state = States[hashCode];

                var widget = parent.gameObject.GetComponent<UIWidget>();
                if (widget != null)
                {
                    widget.alpha = state.alpha;
                }

                var panel = parent.gameObject.GetComponent<UIPanel>();
                if (panel != null)
                {
                    panel.alpha = state.alpha;
                }

                // Anchored widgets and panels keep their current position, so only scale, alpha
                // and the active flag are restored for them.
                if (!state.isAnchored)
                {
                    parent.localPosition = state.localPosition;
                }

                parent.localScale = state.localScale;
                // The active flag is set last, after the other values have been applied.
                parent.gameObject.SetActive(state.isActive);
            }

            foreach (Transform child in parent)
            {
                this.Restore(child);
            }
        }
    }
}
