/*
 * Shows the player's rank on the advent calendar screen. Initialize reads the UserModel once. At
 * maximum rank it shows the max-rank object labelled with RankMax and an empty bar. Otherwise it
 * shows the rank label and a bar filled by the honor gained toward the next rank, computed from
 * RankMaster requirements.
 */
using UnityEngine;
using TeldaRel;
using TeldaRel.Localize;
using TeldaRel.Transaction;
using Landetix.Model;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.AdventCalendar.UI
{
    public class AdventCalendarRankController : GameBehaviour
    {
        [SerializeField]
        private UILabel rankLabel;  //現在のユーザランク

        [SerializeField]
        private UIProgressBarAnimator honorSlider;  //経験値スライダーバー

        [SerializeField]
        private GameObject maxRankObj;  //ランクMAX時に表示されるオブジェクト
        [SerializeField]
        private GameObject rankTextObj; //ランクMAXではない時に表示されるテキスト

        public void Initialize()
        {
            RankSetting();
        }

        private void RankSetting()
        {
            UserModel userModel = ModelFacade.Get<UserModel>();
            if (userModel.IsRankMax)
            {
                maxRankObj.SetActive(true);
                rankTextObj.SetActive(false);
                rankLabel.gameObject.SetActive(false);

                // maxRankObjの中にあるlabelにランク表示をする
                UILabel label = maxRankObj.GetComponentInChildren<UILabel>();
                label.text = userModel.RankMax.ToString();
                honorSlider.SetValueWithoutAnimation(0);

            }
            else
            {
                maxRankObj.SetActive(false);
                rankTextObj.SetActive(true);
                rankLabel.gameObject.SetActive(true);
                rankLabel.text = userModel.Rank.ToString();

                //経験値バーを設定
                honorSlider.SetValueWithoutAnimation(GetHonorRate(userModel.Rank, userModel.Honor));
            }
        }

        /// <summary>
        /// 次のランクまでの経験値の割合
        /// </summary>
        private float GetHonorRate(int rank, int honor)
        {
            // The rank master table is fetched from HeapManager using the type's full name as the
            // key.
            RankMaster rankMaster = HeapManager.Get(typeof(RankMaster).ToString()) as RankMaster;
            RankMasterEntry currentMaster = rankMaster.FindFromRank(rank);
            RankMasterEntry nextMaster = rankMaster.FindFromRank(rank + 1);

            // Returns 0, an empty bar, when the next rank has no entry or is locked, or when the
            // current rank has no entry.
            if (nextMaster == null || nextMaster.IsUnlock == false || currentMaster == null)
            {
                return 0;
            }
            // For example, a current requirement of 1000, a next requirement of 1500 and honor of
            // 1200 give 200 / 500 = 0.4.
            return (float)(honor - currentMaster.RequiredHonor) / (nextMaster.RequiredHonor - currentMaster.RequiredHonor);
        }
    }
}
