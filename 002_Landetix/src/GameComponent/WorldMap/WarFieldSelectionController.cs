/*
 * Runs the war field selection screen. Initialize hooks the cell list's tap event and registers
 * the screen with HistoryManager for the back key. Tapping a cell copies it onto the panel at the
 * same position, hides the list and raises WarFieldSelected; Show later fades the list back in
 * while the copy fades out and is destroyed. Display slides in the back button and reveals the
 * cells in order, then their grades. The back button or back key pops the history entry, hides
 * everything and raises BackButtonTapped.
 */
using TeldaRel.Scene;
using System;
using System.Collections;
using Landetix.Model;
using Landetix.Model.Inventory;
using Landetix.Model.WorldMap;
using UnityEngine;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.WorldMap {
    public class WarFieldSelectionController : GameBehaviour, IBackKeyAcceptable {
        /// <summary>
        /// Both events start with empty handlers, so raising them needs no subscriber check.
        /// </summary>
        public event System.Action BackButtonTapped = () => { };

        Animation anim;

        CellListController cellListController;
        ListViewBaseStructure listViewBaseStructure;

        [SerializeField]
        UIWidget backButtonContainer;

        [SerializeField]
        UIPanel panel;

        /// <summary>
        /// The copy of the selected cell shown while the list is hidden; Show expects it to have
        /// been set by a tap or by SelectCellImmediately.
        /// </summary>
        GameObject cellGO;

        public event System.Action<WarFieldCellController> WarFieldSelected = (a) => { };

        public void Initialize() {
            anim = GetComponent<Animation>();
            backButtonContainer.alpha = 0;
            cellListController = GetComponent<CellListController>();
            cellListController.TapCell += OnCellTap;

            listViewBaseStructure = GetComponent<ListViewBaseStructure>();

            HistoryManager.PushBackableElem(this);
        }

        public void Display(System.Action callback) {
            StartCoroutine(GetDisplayEnumerator(callback));
        }

        /// <summary>
        /// Setting the state time to the clip length before Play puts the back button at its final
        /// frame at once.
        /// </summary>
        public void DisplayImmediately() {
            var clip = anim.GetClip("BackButtonMoveIn");

            anim["BackButtonMoveIn"].time = clip.length;
            anim.Play("BackButtonMoveIn");

            TweenAlpha.Begin(backButtonContainer.gameObject, 0f, 1f);
            cellListController.DisplayCellAllImmediately();
            cellListController.DisplaySubItemImmediately();
        }

        /// <summary>
        /// Removes this screen from the back-key history before hiding, whereas OnBackButtonTap
        /// pops the top entry.
        /// </summary>
        public void RemoveBackableElemAndHide(System.Action callback) {
            HistoryManager.RemoveBackableElem(this);

            StartCoroutine(GetHideEnumerator(callback));
        }

        public void Show(System.Action callback) {
            StartCoroutine(GetShowEnumerator(callback));
        }

        public void Back() {
            OnBackButtonTap();
        }

        IEnumerator GetShowEnumerator(System.Action callback) {
            TouchGuardManager.Guard("WarFieldSelectionController.Show");

            var displayCell = cellListController.GetDisplayCellAllEnumerator();

            // The copy fades out while the cells come back, and cellGO is checked for null when
            // the fade finishes, before it is destroyed.
            cellGO.GetComponent<WarFieldCellController>().Hide(() => {
                if (cellGO != null) {
                    Destroy(cellGO);
                }
            });

            // The enumerator is stepped by hand, and its yielded values are discarded, so each
            // step lasts exactly one frame.
            while (displayCell.MoveNext()) {
                yield return null;
            }

            listViewBaseStructure.SetVerticalScrollBarActive(true);

            if (callback != null) {
                callback();
            }

            TouchGuardManager.Unguard("WarFieldSelectionController.Show");
        }

        void OnCellTap(GameObject go) {
            StartCoroutine(GetHideWarFieldListEnumerator(go));
        }

        IEnumerator GetHideWarFieldListEnumerator(GameObject go) {
            TouchGuardManager.Guard("WarFieldSelectionController.HideWarFieldList");

            WarFieldCellController cellController = go.GetComponent<WarFieldCellController>();
            // GetCell resets the button tint first, so the copy shows the normal state. The copy
            // is placed at the original's world position and made fully opaque even though the
            // list is about to fade.
            GameObject cellPrefab = cellController.GetCell();
            cellGO = panel.gameObject.AddChild(cellPrefab);
            cellGO.transform.position = cellPrefab.gameObject.transform.position;
            cellGO.GetComponent<UIWidget>().alpha = 1;

            var hideCellEnumerator = cellListController.GetHideCellEnumerator();

            while (hideCellEnumerator.MoveNext()) {
                yield return null;
            }

            listViewBaseStructure.SetVerticalScrollBarActive(false);

            // Raised only after the list has finished hiding; the touch guard is lifted one frame
            // later.
            WarFieldSelected(cellController);

            yield return null;

            TouchGuardManager.Unguard("WarFieldSelectionController.HideWarFieldList");
        }

        /// <summary>
        /// The instant path for restoring a selection: the copy is made without touch guarding, the
        /// cells are hidden without animation, and no WarFieldSelected is raised.
        /// </summary>
        public void SelectCellImmediately(AbstractWarFieldViewModel selectedWarFieldViewModel) {
            ICellController cellController = cellListController.GetCellController(selectedWarFieldViewModel);
            GameObject cellPrefab = cellController.GetCell();
            cellGO = panel.gameObject.AddChild(cellPrefab);

            cellGO.transform.position = cellPrefab.gameObject.transform.position;
            cellGO.GetComponent<UIWidget>().alpha = 1;

            cellListController.HideCellsImmediately();
        }

        public void OnBackButtonTap() {
            HistoryManager.PopBackableElem();

            StartCoroutine(GetHideEnumerator(() => {
                BackButtonTapped();
            }));
        }

        /// <summary>
        /// Grades are revealed only after every cell has appeared.
        /// </summary>
        IEnumerator GetDisplayEnumerator(System.Action callback) {
            anim.Play("BackButtonMoveIn");

            TweenAlpha.Begin(backButtonContainer.gameObject, 0.5f, 1f);

            var displayCellInOrder = cellListController.GetDisplayCellInOrderEnumerator();

            while (displayCellInOrder.MoveNext()) {
                yield return null;
            }

            var displaySubItem = cellListController.GetDisplaySubItemEnumerator();

            while (displaySubItem.MoveNext()) {
                yield return null;
            }

            if (callback != null) {
                callback();
            }
        }

        IEnumerator GetHideEnumerator(System.Action callback) {
            TouchGuardManager.Guard("WarFieldSelectionController.Hide");

            anim.Play("BackButtonMoveOut");

            var hideEnumerator = cellListController.GetHideCellEnumerator();

            // The back button fades over 0.25 seconds while the cells hide. The callback runs once
            // the cell enumerator is exhausted, before the guard is lifted.
            TweenAlpha.Begin(backButtonContainer.gameObject, 0.25F, 0f);

            while (hideEnumerator.MoveNext()) {
                yield return null;
            }

            listViewBaseStructure.SetVerticalScrollBarActive(false);

            if (callback != null) {
                callback();
            }

            TouchGuardManager.Unguard("WarFieldSelectionController.Hide");
        }

        void Start() {
        }

        void Update() {
        }
    }
}
