/*
 * Controls a war field's reward detail panel: it fades the whole panel in and out and exposes the
 * parent objects that other code fills with loot candidates and first-clear rewards, with a label
 * for each empty category.
 */
using Landetix.Model.WorldMap.RewardDetail;
using Landetix.GameComponent.Hud;

using System;
using System.Collections;

using UnityEngine;

using Object = UnityEngine.Object;

namespace Landetix.GameComponent.WorldMap.RewardDetail
{
    public class RewardDetailController : GameBehaviour
    {    
        [SerializeField]
        private UnityEngine.GameObject lootCandidatesParent;
        [SerializeField]
        private UnityEngine.GameObject warFieldFirstClearRewardParent;
        [SerializeField]
        private UnityEngine.GameObject lootCandidtatesNothingLabel;
        [SerializeField]
        private UnityEngine.GameObject warFieldFirstSClearRewardParent;
        [SerializeField]
        private UnityEngine.GameObject firstClearRewardNothingLabel;
        [SerializeField]
        private UnityEngine.GameObject firstSClearRewardNothingLabel;
        
        private void Start()
        {
    
        }


        private void Update()
        {
    
        }
    
        
        /// <summary>
        /// Prepares the panel before display: it makes the panel transparent at once, re-lays out
        /// the loot grid, and shows the nothing-label of each reward category the view model
        /// reports as empty. It ends with yield break, so a single MoveNext does all the work.
        /// </summary>
        public IEnumerator GetInitializer(WarFieldRewardDetailViewModel viewModel)
        {
            TweenAlpha.Begin(this.gameObject, 0f, 0f);
            
            var grid = this.lootCandidatesParent.GetComponent<UIGrid>();
            grid.Reposition();
            
            if(!viewModel.HasLootCandidates())
            {
                this.lootCandidtatesNothingLabel.SetActive(true);
            }
            
            if(!viewModel.HasFirstClearReward())
            {
                this.firstClearRewardNothingLabel.SetActive(true);
            }

            if(!viewModel.HasFirstSClearReward())
            {
                this.firstSClearRewardNothingLabel.SetActive(true);
            }

            yield break;
        }


        /// <summary>
        /// Parent for the loot candidate entries; GetInitializer repositions its UIGrid.
        /// </summary>
        public GameObject GetParentRootForLootCandidates()
        {
            return this.lootCandidatesParent;
        }
        
        
        public GameObject GetParentRootForWarFieldFirstClearReward()
        {
            return this.warFieldFirstClearRewardParent;
        }
        
        
        public GameObject GetParentRootForWarFieldFirstSClearReward()
        {
            return this.warFieldFirstSClearRewardParent;
        }
        
        
        /// <summary>
        /// Fades the panel to full opacity over 0.2 s and calls onComplete, if given, when the
        /// tween finishes.
        /// </summary>
        public void Display(Action onComplete = null)
        {
            Debug.Log("Display");
            var alpha = TweenAlpha.Begin(this.gameObject, 0.2f, 1f);
            alpha.AddOnFinished(() =>
            {
                if(onComplete != null)
                {
                    onComplete();
                }
            });            
        }

        
        /// <summary>
        /// Fades the panel to transparent over 0.2 s and calls onComplete, if given, when the tween
        /// finishes.
        /// </summary>
        public void Hide(Action onComplete = null)
        {
            Debug.Log("Hide");
            var alpha = TweenAlpha.Begin(this.gameObject, 0.2f, 0f);
            alpha.AddOnFinished(() =>
            {
                if(onComplete != null)
                {
                    onComplete();
                }
            });
        }
    }
}
