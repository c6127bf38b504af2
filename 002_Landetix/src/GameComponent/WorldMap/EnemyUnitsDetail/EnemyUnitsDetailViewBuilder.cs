/*
 * Builds the enemy-units detail panel once and reuses it until it is torn down. BuildEnumerator
 * adds the panel prefab under a root and runs the initializers of the panel controller and of the
 * supplied cell builder. It then queues one cell build for the deck's main unit and one for each
 * sub unit that has not changed sides, and hands that list to CoroutineManager. The builded flag,
 * the view object and the controller are shared state. BuildEnumerator sets them, and
 * DestroyRewardDetailView clears them so the next build starts fresh.
 */
using System;
using TeldaRel;
using Landetix.Library;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Landetix.Model.WarField;
using Landetix.Model;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.WorldMap.EnemyUnitsDetail
{
    public class EnemyUnitsDetailViewBuilder : GameBehaviour
    {
        /// <summary>
        /// Becomes true only inside the completion callback of the queued cell builds, not when
        /// BuildEnumerator's own enumeration ends.
        /// </summary>
        private bool builded = false;
        [SerializeField] private GameObject prefabEnemyUnitsDetailView;

        private GameObject enemyUnitsDetailView;

        private EnemyUnitsCellViewBuilder enemyUnitsCellViewBuilder;

        private EnemyUnitsDetailController enemyUnitsDetailController;

        /* unity callback */
        private void Start() { }
        private void Update() { }

        /// <summary>
        /// Yields nothing, so a caller that steps through it finishes at once.
        /// </summary>
        public IEnumerator GetInitializer()
        {
            yield break;
        }

        ////////////////////////////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// ビルドオブジェクトのみ返却するバージョン。<br />
        /// 使用時はアフターケアに注意しましょう。<br />
        /// ビューをビルドする。ユニット情報も一緒に作る<br />
        /// </summary>
        ///
        /// <param name="onComplete">
        /// ユニット情報なども取る場合は、コールバック内部で、<br />
        /// コントローラから取得してください
        /// </param>
        ///
        ////////////////////////////////////////////////////////////////////////////////////////////////////
        public IEnumerator BuildEnumerator(GameObject root, EnemyDeck enemyDeck, EnemyUnitsCellViewBuilder enemyUnitsCellViewBuilder, Action<EnemyUnitsDetailController> onComplete)
        {
            // Once the panel is built, later calls skip all setup and return the existing
            // controller through onComplete.
            if (builded)
            {
                onComplete(enemyUnitsDetailController);
                yield break;
            }

            // The cell builder is kept because DestroyRewardDetailView later asks it to destroy
            // the cells it created.
            this.enemyUnitsCellViewBuilder = enemyUnitsCellViewBuilder;

            enemyUnitsDetailView = NGUITools.AddChild(root, prefabEnemyUnitsDetailView);

            enemyUnitsDetailController = enemyUnitsDetailView.GetComponent<EnemyUnitsDetailController>();

            // Each Current is passed up, so any wait objects the inner initializer yields are
            // honoured by the caller's coroutine.
            var beingInitializedDetailController = enemyUnitsDetailController.GetInitializer();
            while (beingInitializedDetailController.MoveNext()) yield return beingInitializedDetailController.Current;

            var beingInitializedUnitBuilder = this.enemyUnitsCellViewBuilder.GetInitializer();
            while (beingInitializedUnitBuilder.MoveNext()) yield return beingInitializedUnitBuilder.Current;

            // Collects the cell-build enumerators so they can all be started in one call below;
            // the main unit is added first.
            var initializers = new List<IEnumerator>();

            EnemyUnit mainUnit = enemyDeck.MainUnit;

            //ここでボスユニットのビルド処理を実行
            initializers.Add(this.enemyUnitsCellViewBuilder.BuildEnumerator(enemyUnitsDetailController.EnemyUnitsGrid, mainUnit, (enemyUnitsCellController) =>
            {
                Debug.Log("bossUnitController");
            }));

            //ソートしてから敵ユニットデータを作成する
            enemyDeck.SubUnits.Sort((EnemyUnit a, EnemyUnit b) =>
            {
                return a.UnitID - b.UnitID;
            });

            //サブユニット分のユニットビルド処理を実行
            enemyDeck.SubUnits.ForEach((EnemyUnit enemyUnit) =>
            {
                // Sub units flagged IsChangedSideUnit get no cell in this panel.
                if (enemyUnit.IsChangedSideUnit == true)
                {
                    return;
                }

                initializers.Add(this.enemyUnitsCellViewBuilder.BuildEnumerator(enemyUnitsDetailController.EnemyUnitsGrid, enemyUnit, (enemyUnitsCellController) =>
                {
                    Debug.Log("normal unit controller");
                }));
            });

            //敵情報の表示
            CoroutineManager.Instance.StartCoroutineParallelly(
                initializers, () =>
                {
                    onComplete(enemyUnitsDetailController);
                    builded = true;
                }
            );

            yield break;
        }

        // =============================================
        // others
        //

        public void DestroyRewardDetailView()
        {
            // Does nothing if no build has completed.
            if (builded == false)
            {
                return;
            }

            // Cells are destroyed through the builder that created them, then the panel object
            // itself, and the flag is reset so BuildEnumerator builds again.
            enemyUnitsCellViewBuilder.DestroyCells();
            Destroy(enemyUnitsDetailView);
            enemyUnitsDetailController = null;
            builded = false;
        }
    }
}
