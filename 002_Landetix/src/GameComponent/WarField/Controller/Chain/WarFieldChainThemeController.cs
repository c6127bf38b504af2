/*
 * Fills the theme header for the current challenge war field. Initialize places the object, finds
 * the player's session entry marked current, looks up its master entry by ID, and writes the
 * themes from the theme model into the label list. The whole object is deactivated when either
 * lookup finds nothing. Show plays the header slide-in clip separately.
 */
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.WarField.Model.Chain;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Library;
using Landetix.Model.ChallengeWarField;

namespace Landetix.GameComponent.WarField.Controller.Chain
{
	/// <summary>
	/// WarField chain theme controller
	/// </summary>
	public class WarFieldChainThemeController : GameBehaviour
	{
		[SerializeField]
		private List<UILabel> themeLabels;
		
		[SerializeField]
		private Vector3 localPosition;

        [SerializeField]
        private Vector3 chainLevelLabelLocalPosition;

        [SerializeField]
        private string chainLevelFormat;

		[SerializeField]
		private Animation headerAnimation;


        public Vector3 ChainLevelLabelLocalPosition { get { return this.chainLevelLabelLocalPosition; } }

        public string ChainLevelFormat { get { return this.chainLevelFormat; } }

		public void Initialize(GameObject parentGO, WarFieldChain chain)
		{
			// The position is applied before the lookups, so it is set even if the object is then
			// deactivated.
			transform.localPosition = this.localPosition;
			
			UserChallengeWarFieldSessionData userChallengeWarFieldSessionData = TeldaRel.Transaction.Dao.GetInstance<UserChallengeWarFieldSessionData>();
			
			//	襖の内容を変えます。
			UserChallengeWarFieldSessionDataEntry userChallengeWarFieldSessionDataEntry = userChallengeWarFieldSessionData.GetFirstMatchedEntry<UserChallengeWarFieldSessionDataEntry>((entry) => entry.Current);
			
			// With no current session entry there are no themes to show, so the header is hidden.
			if (userChallengeWarFieldSessionDataEntry == null)
			{
				gameObject.SetActive(false);
				return;
			}
			
			uint challengeWarFieldID = userChallengeWarFieldSessionDataEntry.ChallengeWarFieldID;
			
			ChallengeWarFieldMaster challengeWarFieldMaster = TeldaRel.Transaction.Dao.GetInstance<ChallengeWarFieldMaster>();
			
			ChallengeWarFieldMasterEntry challengeWarFieldMasterEntry = challengeWarFieldMaster.GetEntry<ChallengeWarFieldMasterEntry>(challengeWarFieldID);
			
			if (challengeWarFieldMasterEntry == null)
			{
				gameObject.SetActive(false);
				return;
			}

			ChallengeWarFieldThemeModel challengeWarFieldThemeModel = new ChallengeWarFieldThemeModel(challengeWarFieldMasterEntry);

            IList<string> themes = challengeWarFieldThemeModel.GetThemes();

            InitializeThemeLabels(themes);
		}


        public void Show()
        {
            this.headerAnimation.Play("DialogHeaderContent@SlideIn");
        }

        /// <summary>
        /// Labels are matched to themes by position. With three labels and two themes, labels 0 and
        /// 1 get the texts and label 2 is disabled; themes beyond the label count are not shown.
        /// </summary>
        private void InitializeThemeLabels(IList<string> themes)
        {
            int index = 0;
            int themeLaseIndex = themes.Count - 1;
            this.themeLabels.ForEach(themeLabel => 
            {
                if (index <= themeLaseIndex)
                {
                    this.themeLabels[index].enabled = true;
                    this.themeLabels[index].text = themes[index];
                }
                else
                {
                    this.themeLabels[index].enabled = false;
                }

                index++;
            });
        }
	}
}
