/*
 * Shows and hides the list of scenario cells by stepping the enumerators of the attached
 * CellListController. Initialize caches components and subscribes OnCellTap to cell taps, so it
 * must run before any other method. A tap stops any running show or display coroutine and blocks
 * touches. It then hides the footer and cells, raises ScenarioSelected with the tapped cell, and
 * unblocks touches a frame later. Show and Display both reveal cells and then sub items, but only
 * Display plays the title move-in first, and only Show turns the vertical scroll bar on.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Landetix.Library;

namespace Landetix.GameComponent.WorldMap.Limited
{
    [RequireComponent(typeof(Animation))]
	[RequireComponent(typeof(CellListController))]
    public class LimitedScenarioSelectionController : GameBehaviour
    {
        [SerializeField] private UIPanel panel;

        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check.
        /// </summary>
        public event Action<LimitedScenarioCellController> ScenarioSelected = (a) => { };

        private Animation anim;
	    private CellListController cellListController;
		private ListViewBaseStructure listViewBaseStructure;

        public void Initialize()
        {
            this.anim = GetComponent<Animation>();
            this.cellListController = GetComponent<CellListController>();
            this.cellListController.TapCell += OnCellTap;
            this.listViewBaseStructure = GetComponent<ListViewBaseStructure>();
        }

        public void Show(System.Action callback = null)
        {
            StartCoroutine(GetShowScenarioListEnumerator(callback));
        }

        public void Display(System.Action callback)
        {
            StartCoroutine(GetDisplayEnumerator(callback));
        }

        public void Hide(System.Action callback = null)
        {
            // The hide steps run first and the callback after them, while the scroll bar below is
            // turned off at once, before the cells finish hiding.
            StartCoroutine(Enumerator.GetSerialized(new List<IEnumerator>() {
                    this.cellListController.GetHideCellEnumerator(),
                    Enumerator.GetCallbackEnumerator(callback)
                })
            );

			listViewBaseStructure.SetVerticalScrollBarActive(false);
        }

        public void HideImmediately()
        {
            this.cellListController.HideCellsImmediately();
			listViewBaseStructure.SetVerticalScrollBarActive(false);
        }

        public void DisplayImmediately() {
            this.cellListController.DisplayCellAllImmediately();
            this.cellListController.DisplaySubItemImmediately();
        }

        private void OnCellTap(GameObject go)
        {
            // Cancels an unfinished Show or Display, so their callbacks never run.
            StopAllCoroutines();
            StartCoroutine(GetHideScenarioListEnumerator(go));
        }

        private IEnumerator GetShowScenarioListEnumerator(System.Action callback)
        {
            var displayCellInOrder = this.cellListController.GetDisplayCellInOrderEnumerator();
            while (displayCellInOrder.MoveNext()) yield return null;

            var displaySubItem = this.cellListController.GetDisplaySubItemEnumerator();
            while (displaySubItem.MoveNext()) yield return null;

			listViewBaseStructure.SetVerticalScrollBarActive(true);

            if (callback != null)
            {
                callback();
            }
        }

        private IEnumerator GetHideScenarioListEnumerator(GameObject go)
        {
            Common.TouchGuardManager.Guard("LimitedScenarioSelectionController.Hide");
			// The footer is hidden before the cells start to hide.
			Hud.HudManager.HideFooter(null, false);

            var controller = go.GetComponent<LimitedScenarioCellController>();
            var hide = this.cellListController.GetHideCellEnumerator();
            while (hide.MoveNext()) yield return null;
            
			// Raised only after every cell has hidden.
			this.ScenarioSelected(controller);
			listViewBaseStructure.SetVerticalScrollBarActive(false);

            // Waits one frame after the selection is raised before releasing the touch guard.
            yield return null;
            Common.TouchGuardManager.Unguard("LimitedScenarioSelectionController.Hide");
        }

        private void Start() {
        }

		private void Update()
        {
		}

        private IEnumerator GetDisplayEnumerator(System.Action callback)
        {
            // The cells start appearing only after the title animation stops playing.
            this.anim.Play("TitleMoveIn");
            while (anim.isPlaying)
            {
                yield return null;
            }

            var displayCellInOrder = this.cellListController.GetDisplayCellInOrderEnumerator();
            while (displayCellInOrder.MoveNext()) yield return null;

            var displaySubItem = this.cellListController.GetDisplaySubItemEnumerator();
            while (displaySubItem.MoveNext()) yield return null;

            if (callback != null)
            {
                callback();
            }
        }
    }
}
