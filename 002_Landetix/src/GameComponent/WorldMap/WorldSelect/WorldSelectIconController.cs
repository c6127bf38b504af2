/*
 * Controls one world icon on the select screen. It holds that world's model, a two-value selection
 * state and the object's Animation component, whose named clips play for appearing, disappearing
 * and the looping selected or deselected idle. GetInitializer must run first, because it fetches
 * the Animation, sets the layers and assigns the texture that every later method relies on. All
 * state changes go through the private CurrentState setter, which raises Selected or Deselected
 * and then ChangeState, and it does so only when the value actually changes.
 */
using System;
using System.Collections;

using UnityEngine;
using TeldaRel;
using Landetix.Library;
using Landetix.Model.World;


namespace Landetix.GameComponent.WorldMap.WorldSelect
{
    public class WorldSelectIconController : GameBehaviour
    {
        /// <summary>
        /// The values start at 1, so default(State) is 0 and matches neither case. A controller
        /// holding 0 treats its first Select or Deselect as a change.
        /// </summary>
        public enum State
        {
            Selected = 1,
            Deselected = 2,
        }
        
        private WorldModel worldModel;

        private Animation anim;

        /// <summary>
        /// These names are looked up as clips and states on the icon's Animation component.
        /// </summary>
        private static readonly string selectOrbIn = "SelectOrbIN";
        private static readonly string selectOrbIn2 = "SelectOrbIN2";
        private static readonly string selectOrbRelease = "SelectOrbRelease";
        private static readonly string selectOrbSelected = "SelectOrbIdol";
        private static readonly string selectOrbDeselected = "SelectOrbNon";

        [SerializeField] private GameObject cursorGameObject;
        [SerializeField] private UITexture iconTexture;
        
        /// <summary>
        /// Each event defaults to an empty delegate, so raising it with no subscriber does not
        /// throw.
        /// </summary>
        public Action<WorldSelectIconController> ChangeState = (WorldSelectIconController a) => {};
        public Action<WorldSelectIconController> Selected = (WorldSelectIconController a) => {};
        public Action<WorldSelectIconController> Deselected = (WorldSelectIconController a) => {};

        public WorldModel WorldModel
        {
            get
            {
                return worldModel;
            }
            protected set
            {
                worldModel = value;
            }
        }

        private State currentState;

        /// <summary>
        /// The setter ignores a value equal to the current one. Re-selecting an already selected
        /// icon therefore neither restarts its idle animation nor raises any event.
        /// </summary>
        private State CurrentState
        {
            get
            {
                return currentState;
            }
            set
            {
                if (currentState != value)
                {
                    currentState = value;
                    OnChangeState();
                }
            }
        }

        /// <summary>
        /// Reads the stored model, so it is only usable after GetInitializer has set worldModel.
        /// </summary>
        public bool IsLocked
        {
            get
            {
                return worldModel.IsLocked();
            }
        }

        public IEnumerator GetInitializer(WorldModel worldModel, WorldSelectIconController.State state, Texture2D iconTexture)
        {
            this.worldModel = worldModel;
            // Writes the field and not the property, so setting the starting state plays no
            // animation and raises no event.
            currentState = state;
            
            anim = GetComponent<Animation>();
            // The selected-idle and release clips go on layer 1, above the default layer 0 used by
            // the other clips, so they take precedence when played together with them.
            anim[selectOrbSelected].layer = 1;
            anim[selectOrbRelease].layer = 1;

            // A zero-length tween sets the icon's alpha to 0 at once, keeping it invisible until
            // GetShowEnumerator fades it in.
            TweenAlpha.Begin(gameObject, 0.0f, 0.0f);
            cursorGameObject.SetActive(false);
            // The method is an iterator, so this exception is thrown when the enumerator is first
            // stepped, not when GetInitializer is called.
            if (iconTexture == null)
            {
                throw new NullReferenceException("iconTexture is null");
            }
            this.iconTexture.mainTexture = iconTexture;
            
            yield break;
        }

        /// <summary>
        /// Makes the icon visible at once and plays the intro clip to its end. A selected icon then
        /// turns on its cursor, plays the second intro and starts the looping idle. A deselected
        /// icon stops after the first intro.
        /// </summary>
        public IEnumerator GetShowEnumerator()
        {
            TweenAlpha.Begin(gameObject, 0.0f, 1.0f);

            AnimationState state = anim[selectOrbIn];
            if (state != null)
            {
                state.normalizedTime = 0.0f;
                state.speed = 1.0f;
                state.weight = 1.0f;
                state.enabled = true;
            }
            anim.Play(selectOrbIn);

            while(anim.IsPlaying(selectOrbIn))
            {
                yield return null;
            }

            
            if (CurrentState == State.Selected)
            {
                cursorGameObject.SetActive(true);
                TweenAlpha.Begin(cursorGameObject, 0.0f, 0.0f);

                anim.Play(selectOrbIn2);
                while(anim.IsPlaying(selectOrbIn2))
                {
                    yield return null;
                }

                AnimationClip clipSelected = anim.GetClip(selectOrbSelected);
                // Set to loop so the selected idle keeps playing after this enumerator has ended,
                // since nothing waits on it.
                clipSelected.wrapMode = WrapMode.Loop;
                anim.Play(selectOrbSelected);
            }
        }
        
        /// <summary>
        /// Stops every clip and runs the intro clip backward from its end. A selected icon also
        /// plays the release clip and waits for all animation to stop. The icon is then made
        /// transparent at once.
        /// </summary>
        public IEnumerator GetHideEnumerator()
        {
            anim.Stop();

            AnimationState state = anim[selectOrbIn];
            if (state != null)
            {
                state.normalizedTime = 1.0f;
                state.speed = -1.0f;
                state.weight = 1.0f;
                state.enabled = true;
            }
            anim.Play();
            if (CurrentState == State.Selected)
            {
                anim.Play(selectOrbRelease);
                // isPlaying covers every clip, so this also waits out the reversed intro and not
                // just the release clip.
                while(anim.isPlaying)
                {
                    yield return null;
                }
            }

            while(anim.IsPlaying(selectOrbIn) || anim.IsPlaying(selectOrbRelease))
            {
                yield return null;
            }

            TweenAlpha.Begin(gameObject, 0.0f, 0.0f);
        }


        #region State
        public void Select()
        {
            CurrentState = State.Selected;
        }

        public void Deselect()
        {
            CurrentState = State.Deselected;
        }

        /// <summary>
        /// Stops all clips and then starts the looping idle that matches the new state, turning the
        /// cursor on or off with it. It raises Selected or Deselected after the animation switch
        /// and ChangeState last; a state of 0 falls to default and raises only ChangeState.
        /// </summary>
        private void OnChangeState()
        {
            anim.Stop();
            switch(CurrentState)
            {
            case State.Deselected:
                cursorGameObject.SetActive(false);

                AnimationClip deselectedClip= anim.GetClip(selectOrbDeselected);
                deselectedClip.wrapMode = WrapMode.Loop;
                anim.Play(selectOrbDeselected);

                Deselected(this);

                break;
            case State.Selected:
                cursorGameObject.SetActive(true);

                AnimationClip selectedClip = anim.GetClip(selectOrbSelected);
                selectedClip.wrapMode = WrapMode.Loop;
                anim.Play(selectOrbSelected);

                Selected(this);

                break;
            default:

                break;
            }

            ChangeState(this);
        }

        #endregion

        /// <summary>
        /// A tap goes through the setter, so tapping an already selected icon does nothing.
        /// Otherwise the tap raises Selected, which WorldSelectController handles.
        /// </summary>
        public void OnClick()
        {
            CurrentState = State.Selected;
        }
        
        void Start()
        {
            
        }
        
        void Update()
        {
        }
    }
}
