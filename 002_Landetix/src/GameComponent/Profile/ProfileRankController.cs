/*
 * Shows the user's profile rank and honor progress, switching between a normal rank display with a
 * progress bar and a separate max-rank display. Initialize only hands the model to RankSetting.
 */
using UnityEngine;
using Landetix.Model.Profile;
using Landetix.Library.Resource;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.Profile
{
    public class ProfileRankController : GameBehaviour
    {
        [SerializeField] private UILabel rankLabel;
        [SerializeField] private UIProgressBarAnimator honorSlider;
        [SerializeField] private GameObject maxRankObj;
        [SerializeField] private GameObject rankTextObj;

        public void Initialize(ProfileUserModel profileUserModel)
        {
            RankSetting(profileUserModel);

        }

        private void RankSetting(ProfileUserModel profileUserModel)
        {
            // At max rank, the max-rank object shows RankMax in the first UILabel found on it or
            // its children, and the bar is set to 0 without animation. Otherwise Rank is shown and
            // the bar jumps straight to HonorRate.
            if(profileUserModel.IsRankMax)
            {
                maxRankObj.SetActive(true);
                rankTextObj.SetActive(false);
                rankLabel.gameObject.SetActive(false);
                UILabel rankNum = maxRankObj.GetComponentInChildren<UILabel>();
                rankNum.text = profileUserModel.RankMax.ToString();
 
                honorSlider.SetValueWithoutAnimation(0);
            }
            else
            {
                maxRankObj.SetActive(false);
                rankTextObj.SetActive(true);
                rankLabel.gameObject.SetActive(true);
                rankLabel.text = profileUserModel.Rank.ToString();
                honorSlider.SetValueWithoutAnimation(profileUserModel.HonorRate);
            }
            

        }

    }
}
