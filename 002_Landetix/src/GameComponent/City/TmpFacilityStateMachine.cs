/*
 * A minimal state machine over TmpFacilityState objects keyed by name. AddState registers states,
 * and GotoState ends the current state, records it as previous and begins the next.
 * SendEventMessage forwards to the current state. The name "default" is reserved to mean the
 * default state.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.City {
    public class TmpFacilityStateMachine {
        private List<TmpFacilityState> states;
        private TmpFacilityState defaultState;

        private TmpFacilityState currentState;
        private TmpFacilityState previousState;

        public TmpFacilityStateMachine() {
            this.states = new List<TmpFacilityState>();
        }

        public void AddState(TmpFacilityState state, bool bDefault=false) {
            this.states.Add(state);

            // A state added with bDefault replaces any earlier default; otherwise the first state
            // added becomes the default.
            if(bDefault) {
                this.defaultState = state;
            } else {
                if(this.defaultState == null) {
                    this.defaultState = state;
                }
            }
        }

        public bool GotoState(string nextStateName = "default") {

            // Going to the current state's own name returns false without calling any handler. The
            // literal "default" is compared with the name, so GotoState() while already in the
            // default state ends and begins it again.
            if(this.currentState != null && this.currentState.StateName == nextStateName) {
                return false;
            }

            TmpFacilityState nextState = null;

            if(nextStateName == "default") {
               nextState = this.defaultState;
            } else {
                // With duplicate names, Find returns the first state added under that name.
                nextState = states.Find((TmpFacilityState x) => x.StateName == nextStateName);
            }

            if(nextState == null) {
                Debug.LogWarning("can't find state name of " + nextStateName);
                return false;
            }
            
            // 現ステート終了
            if(this.currentState != null) {
                if(this.currentState.EndState != null) {
                    // EndState receives the requested name, which is the literal "default" when
                    // moving to the default state rather than that state's own name.
                    this.currentState.EndState(currentState.StateName, nextStateName);
                }
            }

            // ステート切替
            string oldState = currentState != null ? currentState.StateName : string.Empty;
            previousState = currentState;
            currentState = nextState;

            // ステート開始
            if(this.currentState.BeginState != null)
            {
                this.currentState.BeginState(currentState.StateName, oldState);
            }

            return true;
        }

        public bool GotoPreviousState() {
            if(this.previousState != null) {
                // Because previousState is updated on every transition, calling this twice swaps
                // back and forth between the same two states.
                return this.GotoState(this.previousState.StateName);
            }
            return false;
        }

        public string GetState() {
            return this.currentState != null ? this.currentState.StateName : string.Empty;
        }

        // ステートのイベント処理
        public bool SendEventMessage(string message) {
            if(this.currentState != null) {
                // Returns whether the current state handled the message; with no current state the
                // result is false.
                return this.currentState.HandleEventMessage(message);
            }
            return false;
        }
    }
}
