/*
 * Controls the enemy-units detail panel by fading its alpha. GetInitializer makes it instantly
 * transparent and repositions the unit grid, Show resets the scroll view and fades in over 0.5
 * seconds, and Hide fades out over 0.5 seconds. Each method is an enumerator that starts its tween
 * and ends at once without waiting for it.
 */
using Landetix.GameComponent.WorldMap.RewardDetail;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.WorldMap.EnemyUnitsDetail
{
    public class EnemyUnitsDetailController : GameBehaviour
    {
        [SerializeField]
        private GameObject enemyUnitsGrid;
        public GameObject EnemyUnitsGrid
        {
            get { return this.enemyUnitsGrid; }
        }

        [SerializeField]
        private UIScrollView scrollView;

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
            TweenAlpha.Begin(gameObject, 0, 0);
            var enemyUnitsGridUIGrid = this.enemyUnitsGrid.GetComponent<UIGrid>();
            enemyUnitsGridUIGrid.Reposition();

            yield break;
        }

        public IEnumerator Show()
        {
            this.scrollView.ResetPosition();
            this.scrollView.UpdatePosition();

            TweenAlpha tween = TweenAlpha.Begin(this.gameObject, 0.5f, 1f);
            yield break;
        }

        public IEnumerator Hide()
        {
            TweenAlpha.Begin(this.gameObject, 0.5f, 0f);
            yield break;
        }
    }
}
