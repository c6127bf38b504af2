/*
 * Switches between phase components on the same GameObject by name. InitializeSM collects every
 * RmcScenePhaseBase component and enters initialPhase. Goto finishes the current phase, records
 * the previous name, and begins the new one. Phases are looked up by name on each access, so when
 * two phases share a name the first one found is used.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.RankMatch {
    public class RmcScenePhaseStateMachine : GameBehaviour {
        private static RmcScenePhaseStateMachine instance = null;


        List<RmcScenePhaseBase> phases = new List<RmcScenePhaseBase>();

        [SerializeField]
        string initialPhase = string.Empty;

        string prev = string.Empty;
        string current = string.Empty;


        /// <summary>
        /// Any running phase is finished first, so calling this again restarts from initialPhase.
        /// If initialPhase is empty, no phase is entered.
        /// </summary>
        public void InitializeSM() {
            FinalizeSM();

            phases = new List<RmcScenePhaseBase>(gameObject.GetComponents<RmcScenePhaseBase>());

            if (!string.IsNullOrEmpty(initialPhase)) {
                Goto(initialPhase);
            }
        }

        public void FinalizeSM() {
            if (CurrentPhase != null) {
                CurrentPhase.OnFinish(string.Empty);
                current = string.Empty;
            }
        }

        /// <summary>
        /// current is replaced even when no phase has that name. In that case Goto returns false,
        /// CurrentPhase becomes null, and the next Goto calls no OnFinish. For example, going from
        /// "EventTop" to "Prepare" calls EventTop.OnFinish("Prepare"), sets prev to "EventTop",
        /// then calls Prepare.OnBegin("EventTop").
        /// </summary>
        public bool Goto(string phase) {
            if (CurrentPhase != null) {
                CurrentPhase.OnFinish(phase);
            }

            prev = current;
            current = phase;

            if (CurrentPhase == null) {
                Debug.LogWarning("failed to find phase named " + phase);
                return false;
            }

            CurrentPhase.OnBegin(prev);
            return true;
        }

        public RmcScenePhaseBase FindPhase(string phase) {
            // A null or empty name returns null without searching, which is how an empty current
            // after FinalizeSM means no phase is running.
            if (string.IsNullOrEmpty(phase)) return null;

            RmcScenePhaseBase result = phases.Find(delegate(RmcScenePhaseBase p) { return p.PhaseName == phase; });
            return result;
        }

        public string Prev {
            get {
                return prev;
            }
        }

        public string Current {
            get {
                return current;
            }
        }

        public RmcScenePhaseBase PrevPhase {
            get {
                return FindPhase(prev);
            }
        }

        public RmcScenePhaseBase CurrentPhase {
            get {
                return FindPhase(current);
            }
        }

        public static RmcScenePhaseStateMachine Instance {
            get {
                return instance;
            }
        }

        void Awake() {
            // A second machine only logs this warning and does not replace the static instance,
            // which nothing here clears.
            if (instance != null) {
                Debug.LogWarning("RmScenePhaseStateMachine is already initialized.");
                return;
            }

            instance = this;
        }
    }
}
