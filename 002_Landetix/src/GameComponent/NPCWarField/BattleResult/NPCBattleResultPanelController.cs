/*
 * Builds and reveals the reward strip of the battle result. Initialize instantiates one item base
 * per reward under offsetObject, fills its name and amount, and adds an item icon built from a
 * RewardItemModel wrapping the reward. It also spaces the bases evenly around the centre.
 * StartAnimation then fades in the panel and, once that fade ends, the text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.NPCWarField.BattleResult
{
    /// <summary>
    /// 戦闘結果画面のトロフィー獲得パネル
    /// </summary>
    public class NPCBattleResultPanelController : GameBehaviour
    {
        #region Refer to objects

        [SerializeField]
        private GameObject panelObject;

        [SerializeField]
        private GameObject textObject;

        [SerializeField]
        private GameObject offsetObject;

        [SerializeField]
        private GameObject itemBasePrefab;

        [SerializeField]
        private GameObject itemIconPrefab;

        #endregion

        [SerializeField]
        private float iconSpan = 150;

        private List<IRewardViewModel> rewardsModel;   //獲得品リスト
        private List<GameObject> listLoots;

        void Awake()
        {
            // The text stays hidden until StartAnimation has finished the panel fade-in.
            textObject.SetActive(false);
        }

        public void Initialize(List<IRewardViewModel> rewardsModel)
        {
            listLoots = new List<GameObject>();
                
            this.rewardsModel = rewardsModel;
            // A null list leaves the strip empty, and an empty list loops zero times.
            if (this.rewardsModel != null) {

                var count = rewardsModel.Count;

                // Centres the row on x = 0. For example, three rewards with span 150 give posX =
                // -(2) × 0.5 × 150 = -150, so the slots sit at -150, 0 and 150.
                var posX = -(count - 1) * 0.5f * this.iconSpan;

                for (int i = 0; i < count; i++)
                {
                    var rewardModel = rewardsModel[i];
                    var itemBase = NGUITools.AddChild(offsetObject, itemBasePrefab);
                    var baseController = itemBase.GetComponent<ItemBaseController>();

                    // Names containing a line break keep the label's prefab overflow when the
                    // amount is 0 or 1; every other name is shrunk to fit.
                    if (rewardModel.Name.Contains("\n") && rewardModel.Amount <= 1)
                        baseController.SetName(rewardModel.Name);
                    else
                        baseController.SetName(rewardModel.Name, UILabel.Overflow.ShrinkContent);

                    // Amounts of 0 or 1 skip SetAmount, so the amount label keeps whatever text
                    // the prefab holds.
                    if(rewardModel.Amount > 1)
                        baseController.SetAmount(rewardModel.Amount, "×");

                    var itemIcon = NGUITools.AddChild(baseController.GetIconOffset(), itemIconPrefab);
                    var icon = itemIcon.GetComponent<ItemIcon>();
                    icon.SetScale(ItemIcon.ScaleType.Size100);
                    // ItemIcon receives the reward through RewardItemModel, which presents the
                    // IRewardViewModel as an IItem.
                    icon.Initialize(new RewardItemModel(rewardModel), ItemIcon.ShowType.Opend);

                    itemBase.transform.localPosition = new Vector3(posX + i * this.iconSpan, 0,0);
                    listLoots.Add(itemBase);
                    
                }   
            }
        }

        #region 

        /// <summary>
        /// アニメーションスタート
        /// </summary>
        public IEnumerator StartAnimation()
        {
            {
                Animation anim = panelObject.GetComponent<Animation>();
                anim.Play("Fadein");

                while (anim.isPlaying)
                {
                    yield return 0;
                }
            }
            
            textObject.SetActive(true);
            {
                Animation anim = textObject.GetComponent<Animation>();
                anim.Play("Fadein");

                while (anim.isPlaying)
                {
                    yield return 0;
                }
            }


            yield return 0;
        }

        #endregion

    }
}
