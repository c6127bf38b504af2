/*
 * Shows, hides and forwards taps for the cells of a world map list. The list holds ICellController
 * cells and plain GameObjects faded with NGUI TweenAlpha. Initialize must run first: it stores the
 * cell list, subscribes to each cell's Tap and creates the list that AddNoICellControllerCell
 * fills. Each animation has an immediate form and an enumerator form. The enumerators count
 * started and finished animations, yield frames until the counts match, then yield one more frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Library;
using Landetix.Model.WorldMap;
using UnityEngine;

namespace Landetix.GameComponent.WorldMap
{
    public class CellListController : GameBehaviour
    {
        private List<ICellController> cellList;
        private List<GameObject> noICellControllerList;

        /// <summary>
        /// Starts with an empty handler, so raising the event never hits a null delegate when
        /// nothing has subscribed.
        /// </summary>
        public event Action<GameObject> TapCell = (a) => { };


        public void Initialize(List<ICellController> cellList)
        {
            this.cellList = cellList;
            this.noICellControllerList = new List<GameObject>();
            this.cellList.ForEach(controller => controller.Tap += OnTapCell);
        }

        public void AddNoICellControllerCell(GameObject gameObject)
        {
            this.noICellControllerList.Add(gameObject);
        }

        //Unit の制御用
        public ICellController GetCellController(AbstractWarFieldViewModel viewModel)
        {
            // Returns the first cell whose IsEqual accepts the view model, or null when none does.
            return cellList.Find(cell => cell.IsEqual(viewModel));
        }

        private void OnTapCell(GameObject go)
        {
            this.TapCell(go);
        }

        public void HideCellsImmediately()
        {
            this.cellList.ForEach(controller => controller.HideImmediately());

            // A zero-length TweenAlpha sets the alpha straight to the target value.
            this.noICellControllerList.ForEach(cellObject => TweenAlpha.Begin(cellObject, 0.0f, 0.0f));
        }

        /// <summary>
        /// All cells and plain objects start fading at once. For example, two cells and one plain
        /// object give a waitCount of 3, and the loop ends when all three completions are counted.
        /// </summary>
        public IEnumerator GetHideCellEnumerator()
        {
            var waitCount = 0;
            var waitedCount = 0;
            this.cellList.ForEach(controller =>
            {
                ++waitCount;
                controller.Hide(() => ++waitedCount);
            });

            this.noICellControllerList.ForEach(cellObject =>
            {
                var tween = TweenAlpha.Begin(cellObject, 0.2f, 0.0f);
                ++waitCount;
                tween.onFinished.Add(new EventDelegate(() => ++waitedCount));
            });

            while (waitCount > waitedCount)
            {
                yield return null;
            }

            yield return null;
        }

        /// <summary>
        /// Cells are shown one after another, and each is waited for before the next starts. Only
        /// after the last cell do all the plain objects fade in together over 0.2 seconds.
        /// </summary>
        public IEnumerator GetDisplayCellInOrderEnumerator()
        {
            var waitCount = 0;
            var waitedCount = 0;

            foreach (var controller in this.cellList)
            {
                controller.Display(() => ++waitedCount);
                ++waitCount;

                while (waitCount > waitedCount)
                {
                    yield return null;
                }
            }
            this.noICellControllerList.ForEach(cellObject =>
            {
                ++waitCount;
                var tween = TweenAlpha.Begin(cellObject, 0.2f, 1.0f);
                tween.onFinished.Add(new EventDelegate(() => ++waitedCount));
            });

            while (waitCount > waitedCount)
            {
                yield return null;
            }
            yield return null;
        }


        public void DisplayCellAllImmediately()
        {
            foreach (var controller in this.cellList)
            {
                controller.DisplayImmediately();
            }
            foreach (var cellObject in this.noICellControllerList)
            {
                TweenAlpha.Begin(cellObject, 0.0f, 1.0f);
            }
        }


        /// <summary>
        /// Counts the same way as GetHideCellEnumerator but fades toward full alpha, with every
        /// cell and plain object starting together.
        /// </summary>
        public IEnumerator GetDisplayCellAllEnumerator()
        {
            var waitCount = 0;
            var waitedCount = 0;
            foreach (var controller in this.cellList)
            {
                controller.Display(() => ++waitedCount);
                ++waitCount;
            }
            this.noICellControllerList.ForEach(cellObject =>
            {
                var tween = TweenAlpha.Begin(cellObject, 0.2f, 1.0f);
                ++waitCount;
                tween.onFinished.Add(new EventDelegate(() => ++waitedCount));
            });

            while (waitCount > waitedCount)
            {
                yield return null;
            }
            yield return null;
        }

        public void DisplaySubItemImmediately()
        {
            foreach (var controller in this.cellList)
            {
                controller.DisplaySubItemImmediately();
            }
        }

        /// <summary>
        /// Starts every cell's sub item display without waiting for it, then yields a single frame.
        /// </summary>
        public IEnumerator GetDisplaySubItemEnumerator()
        {
            foreach (var controller in this.cellList)
            {
                controller.DisplaySubItem();
            }
            yield return null;
        }

        private void Start()
        {

        }

        // Update is called once per frame
        private void Update()
        {

        }

    }

}
