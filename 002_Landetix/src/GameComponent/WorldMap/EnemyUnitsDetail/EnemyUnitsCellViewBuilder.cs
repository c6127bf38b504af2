/*
 * Builds enemy-unit cells. GetInitializer must run first to create the tracking lists. Each
 * BuildEnumerator call then instantiates one cell under root, adds one sub-character view per sub
 * character and one leader view, and runs all their initializers in parallel through
 * CoroutineManager. onComplete receives the cell controller only after all of them finish.
 * DestroyCells destroys the recorded cell objects and empties that list, ready for the next set of
 * cells.
 */
using Landetix.Dao;
using Landetix.GameComponent.Character;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Deck.Controller;
using Landetix.GameComponent.WarField;
using Landetix.Model.DeckCharacter;
using Landetix.Model.WarField;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.WorldMap.EnemyUnitsDetail
{
    public class EnemyUnitsCellViewBuilder : GameBehaviour
    {
        [SerializeField]
        private GameObject prefabEnemyUnitsCellView;
        private List<GameObject> enemyUnitsCellViews;

        [SerializeField]
        private GameObject prefabEnemyCharacterView;

        [SerializeField]
        private GameObject prefabLeaderCharacterView;

        private List<GameObject> enemyCharacterViews;
        private GameObject leaderCharacterView;

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

        public IEnumerator GetInitializer()
        {
            this.enemyUnitsCellViews = new List<GameObject>();
            this.enemyCharacterViews = new List<GameObject>();

            yield break;
        }

        public IEnumerator BuildEnumerator(GameObject root, EnemyUnit enemyUnit, Action<EnemyUnitsCellController> onComplete)
        {
            var enemyUnitsCellView = NGUITools.AddChild(root, this.prefabEnemyUnitsCellView);
            this.enemyUnitsCellViews.Add(enemyUnitsCellView);
            var controller = enemyUnitsCellView.GetComponent<EnemyUnitsCellController>();
            // Collects the cell's own initializer plus one per sub character and one for the
            // leader, so a unit with 2 sub characters yields 4 enumerators.
            var initializers = new List<IEnumerator>();

            var initializer = controller.GetInitializer(enemyUnit);
            initializers.Add(initializer);

            enemyUnit.SubCharacters.ForEach(enemyCharacter =>
            {
                var view = NGUITools.AddChild(controller.SubCharactersGrid, this.prefabEnemyCharacterView);
                this.enemyCharacterViews.Add(view);
                var characterController = view.GetComponent<ListEnemyCharacterController>();
                var charInitializer = characterController.GetInitializer(
                    CachedResourceManager.Instance.ResourceCache,
                    enemyCharacter
                );
                initializers.Add(charInitializer);
            });

            // leaderCharacterView holds only the latest leader view, and each BuildEnumerator call
            // overwrites it.
            this.leaderCharacterView = NGUITools.AddChild(controller.LeaderCharacterHolder, this.prefabLeaderCharacterView);
            var leaderCharacter = this.leaderCharacterView.GetComponent<DeckEnemyCharacterController>();
            var leaderCharacterInitializer = leaderCharacter.GetInitializer(
                CachedResourceManager.Instance.ResourceCache,
                new DeckEnemyCharacterViewModel(enemyUnit.MainCharacter, null, false, false)
            );
            initializers.Add(leaderCharacterInitializer);
            // Long-tap on the leader icon is disabled only after every initializer has finished,
            // just before the cell is handed to the caller.
            CoroutineManager.Instance.StartCoroutineParallelly(initializers, () =>
            {
                leaderCharacter.IsLongTapIconEnabled = false;
                onComplete(controller);
            });

            // This enumerator ends immediately, so completion is signalled only through onComplete
            // and not by the enumerator finishing.
            yield break;
        }

        public void DestroyCells()
        {
            this.enemyUnitsCellViews.ForEach(obj =>
            {
                Destroy(obj);
            });

            this.enemyUnitsCellViews.Clear();
        }
    }
}
