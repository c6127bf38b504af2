/*
 * Drives the world-select screen. It keeps a description panel and a list of icon controllers
 * handed in by GetInitializer, and it subscribes to every icon's Selected event. It plays the
 * icons' and description's show and hide coroutines side by side with a footer animation.
 * GetInitializer must run before the show or hide enumerators, because they read the description
 * controller, the icon list and the footer state. While a show runs, isShowing stays set, and both
 * hide paths wait for it to clear before reversing anything. Back and confirm block touches under
 * one guard key and release it only in the callback that runs after their animations finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Landetix.Library;
using TeldaRel.Scene;
using Landetix.Model.World;

namespace Landetix.GameComponent.WorldMap.WorldSelect
{
    public class WorldSelectController : GameBehaviour, IBackKeyAcceptable
    {
        [UnityEngine.SerializeField] private UIButton confirmButton;
        [UnityEngine.SerializeField] private UIButton backButton;
        [UnityEngine.SerializeField] private UIGrid grid;
        [UnityEngine.SerializeField] private UnityEngine.Animation footerAnimation;

        /// <summary>
        /// Footer clip name; the same state is played forward to show the footer and backward to
        /// hide it.
        /// </summary>
        private string animationName = "FootIN";

        /// <summary>
        /// One key is shared by back and confirm, so each Unguard releases the guard its own click
        /// set.
        /// </summary>
        private string touchGuardKey = "WorldSelectController.touchGuardKey";

        private WorldDescriptionController worldDescriptionController;
        private List<WorldSelectIconController> worldSelectIconControllers;
        private WorldSelectIconController currentSelectedController;
        
        /// <summary>
        /// Set from the start of GetShowEnumerator until its footer animation stops; the hide
        /// enumerators poll it so they never reverse a show halfway through.
        /// </summary>
        private bool isShowing;

        /// <summary>
        /// Each event defaults to an empty delegate, so invoking it with no subscriber does not
        /// throw.
        /// </summary>
        public Action BackButtonClick = () => {};
        public Action<WorldModel> SelectIcon = (WorldModel a) => {};
        public Action<WorldModel> ConfirmButtonClick = (WorldModel a) => {};

        public WorldSelectController()
        {

        }
      
        #region Initialize

        public IEnumerator GetInitializer(WorldDescriptionController worldDescriptionController, List<WorldSelectIconController> worldSelectIconControllers,
                                          WorldSelectIconController currentSelectedIconController)
        {
            // The screen stays inactive until GetShowEnumerator switches it on.
            gameObject.SetActive(false);

            this.worldDescriptionController = worldDescriptionController;
            this.worldSelectIconControllers = worldSelectIconControllers;
            this.currentSelectedController = currentSelectedIconController;

            // Every icon reports selection through OnSelectedIcon, which retargets the confirm
            // button and the description panel.
            this.worldSelectIconControllers.ForEach((WorldSelectIconController iconController) => {
                iconController.Selected += OnSelectedIcon;
            });

            // Nothing is yielded, so the whole setup happens on the first MoveNext of this
            // enumerator.
            yield break;
        }
                      
        public IEnumerator GetShowEnumerator()
        {
            isShowing = true;

            gameObject.SetActive(true);

            // The description's show comes first, then one show per icon in list order, all
            // stepped together by GetParallelized.
            List<IEnumerator> showEnumerrators = new List<IEnumerator>();

            IEnumerator showEnumerator = worldDescriptionController.GetShowEnumerator();

            showEnumerrators.Add(showEnumerator);

            worldSelectIconControllers.ForEach((WorldSelectIconController iconController) => {
                showEnumerrators.Add(iconController.GetShowEnumerator());
            });

            IEnumerator parallerizedInitializer = Enumerator.GetParallelized(showEnumerrators);

            // The hide paths leave this state at its end with speed -1, so a show must rewind it
            // to 0 and set speed back to 1 or the footer would not play in again.
            UnityEngine.AnimationState state = footerAnimation[animationName];
            if (state != null)
            {
                state.normalizedTime = 0.0f;
                state.speed = 1.0f;
                state.weight = 1.0f;
                state.enabled = true;
            }
            // The footer starts before the parallel enumerator is stepped, so it animates at the
            // same time as the icons and the description.
            footerAnimation.Play();
            // Stepping the combined enumerator by hand and passing on each Current lets the outer
            // coroutine honour whatever waits the child enumerators yield.
            while (parallerizedInitializer.MoveNext()) 
            {
                yield return parallerizedInitializer.Current;
            }
            // The show only counts as finished once both the children and the footer are done;
            // only then is isShowing cleared.
            while (footerAnimation.isPlaying)
            {
                yield return null;
            }

            isShowing = false;

            yield break;
        }
        
        /// <summary>
        /// Reverses the show. It waits out any running show, then hides the description and every
        /// icon in parallel while the footer plays backward. It waits for the footer to stop and
        /// finally runs the optional callback.
        /// </summary>
        private IEnumerator GetHideEnumerator(Action callback = null)
        {
            while (isShowing)
            {
                yield return null;
            }

            List<IEnumerator> hideEnumerators = new List<IEnumerator>();

            IEnumerator hideDescriptionEnumerator = worldDescriptionController.GetHideEnumerator();
            hideEnumerators.Add(hideDescriptionEnumerator);
            
            worldSelectIconControllers.ForEach((WorldSelectIconController iconController) => {
                hideEnumerators.Add(iconController.GetHideEnumerator());
            });
            UnityEngine.AnimationState state = footerAnimation[animationName];
            if (state != null)
            {
                // Starting at normalized time 1 with speed -1 plays the FootIN clip in reverse,
                // from its end back to its start.
                state.normalizedTime = 1.0f;
                state.speed = -1.0f;
                state.weight = 1.0f;
                state.enabled = true;
            }
            footerAnimation.Play();
            IEnumerator parallerizedInitializer = Enumerator.GetParallelized(hideEnumerators);
            while(parallerizedInitializer.MoveNext())
            {
                yield return parallerizedInitializer.Current;
            }

            while (footerAnimation.isPlaying)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
            yield break;
        }

        /// <summary>
        /// Hides the footer and the icons but leaves the description alone, so the description's
        /// choose animation can run beside it. Unlike GetHideEnumerator, it has no callback and
        /// does not wait for the footer to stop.
        /// </summary>
        private IEnumerator GetHideFooterAndIconsEnumerator()
        {
            while (isShowing)
            {
                yield return null;
            }
            
            List<IEnumerator> hideEnumerators = new List<IEnumerator>();
            
            UnityEngine.AnimationState state = footerAnimation[animationName];
            if (state != null)
            {
                state.normalizedTime = 1.0f;
                state.speed = -1.0f;
                state.weight = 1.0f;
                state.enabled = true;
            }
            footerAnimation.Play();
            worldSelectIconControllers.ForEach((WorldSelectIconController iconController) => {
                hideEnumerators.Add(iconController.GetHideEnumerator());
            });
            // The icon hides run as a separate coroutine on this behaviour, and this enumerator
            // resumes when that coroutine completes.
            yield return StartCoroutine(Enumerator.GetParallelized(hideEnumerators));
        }
        
        #endregion

        #region Grid
        /// <summary>
        /// Returns the grid under which the view builder creates the icon objects.
        /// </summary>
        public UIGrid GetParentGrid()
        {
            return grid;
        }
        #endregion
        
        #region ButtonAction
        /// <summary>
        /// Touch stays guarded through the whole hide animation and BackButtonClick, and is
        /// released only after both.
        /// </summary>
        public void OnClickBackButton()
        {
            Common.TouchGuardManager.Guard(touchGuardKey);

            StartCoroutine(GetHideEnumerator(() => {
                BackButtonClick();
                Common.TouchGuardManager.Unguard(touchGuardKey);
            }));
        }
        
        /// <summary>
        /// The description's choose animation and the footer-and-icons hide run in parallel.
        /// Serializing them ahead of the callback enumerator makes ConfirmButtonClick fire only
        /// after both have finished.
        /// </summary>
        public void OnClickConfirmButton()
        {
            Common.TouchGuardManager.Guard(touchGuardKey);
            UnityEngine.Debug.Log("OnClickConfirmButton");
            IEnumerator chooseAnimationEnumerator = worldDescriptionController.PlayChooseAnimationEnumerator();

            IEnumerator hideFooterAndIconsEnumerator = GetHideFooterAndIconsEnumerator();

            IEnumerator parallelizedEnumerator = Enumerator.GetParallelized(new List<IEnumerator>() { chooseAnimationEnumerator, hideFooterAndIconsEnumerator });

            IEnumerator callbackEnumerator = GetCallbackEnumerator(() => {
                // currentSelectedController is read when the callback runs, not when the button is
                // clicked.
                ConfirmButtonClick(currentSelectedController.WorldModel);
                Common.TouchGuardManager.Unguard(touchGuardKey);
            });
            
            StartCoroutine(Enumerator.GetSerialized(new List<IEnumerator>() { parallelizedEnumerator, callbackEnumerator }));
        }
        #endregion

        /// <summary>
        /// Handles every icon's Selected event. A locked world disables the confirm button's
        /// collider and shows the button in its disabled state; an unlocked one restores both.
        /// </summary>
        public void OnSelectedIcon(WorldSelectIconController controller)
        {
            confirmButton.GetComponent<UnityEngine.BoxCollider>().enabled = !controller.IsLocked;
            confirmButton.GetComponent<UIButton>().state = controller.IsLocked ? UIButtonColor.State.Disabled : UIButtonColor.State.Normal;

            // The previous icon is deselected before the reference moves, so only the newly chosen
            // icon keeps the selected state.
            currentSelectedController.Deselect();
            currentSelectedController = controller;

            // The description changes to the new world in its own coroutine, which nothing here
            // waits on.
            StartCoroutine(worldDescriptionController.GetShowNewWorldEnumerator(controller.WorldModel));

            SelectIcon(controller.WorldModel);
        }

        /// <summary>
        /// Wraps a callback as an enumerator so it can sit at the end of a serialized list. It runs
        /// on the first MoveNext.
        /// </summary>
        private IEnumerator GetCallbackEnumerator(Action callback)
        {
            if (callback != null)
            {
                callback();
            }
            yield break;
        }

        #region Back Key
        /// <summary>
        /// The device back key takes the same path as the back button, touch guard included.
        /// </summary>
        public void Back()
        {
            OnClickBackButton();
        }
        #endregion

        void Start()
        {
            
        }
        
        void Update()
        {
        }
    }
}
