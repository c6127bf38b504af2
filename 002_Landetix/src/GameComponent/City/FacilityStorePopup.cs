/*
 * Confirmation popup for storing a facility. Initialize fills the title, icon, level, parameter
 * grid and description. It also replaces OnDialogClosed with a handler that raises
 * OnDialogClosedYes when the close was confirmed and OnDialogClosedNo otherwise.
 * OnClickStoreButton first checks whether a deck in an open event is attacking, which only shows
 * an error. It then checks whether the level grants deck cost, stamina or character count, which
 * each ask for yes/no confirmation; if none applies it confirms the close at once. Start loads the
 * background texture from the resource cache.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TeldaRel;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model;
using Landetix.Events;
using static Landetix.Library.Resource.Path;
using Landetix.Model.Deck;
using Landetix.Model.RankMatch;
using Landetix.GameComponent.City;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.NPCWarField.Helper;
using Path = Landetix.Library.Resource.Path;
using Localize = TeldaRel.Localize;

namespace Landetix.GameComponent.City
{
    public class FacilityStorePopup : CityDialogBase
    {
        [SerializeField]
        FacilityIcon facilityIcon;

        [SerializeField]
        UILabel titleLabel;

        [SerializeField]
        UILabel levelLabel;

        [SerializeField]
        UILabel levelValueLabel;

        [SerializeField]
        UILabel descriptionLabel;

        [SerializeField]
        GameObject cityNextFacilityPrefab = null;
        [SerializeField]
        FacilityParameterGrid parameterGrid;

        [SerializeField]
        Color facilityLevelColorDefault;

        [SerializeField]
        Color facilityLevelColorMax;

        [SerializeField]
        UITexture backgroundTexture = null;

        /// <summary>
        /// These default to empty delegates, so the close handler can invoke them even when no
        /// caller subscribed.
        /// </summary>
        public Action OnDialogClosedYes = () => {};
        public Action OnDialogClosedNo = () => {};

        private FacilityMasterEntry facilityMaster;
		private FacilityLevelMasterEntry facilityLevelMaster;

		private void Start()
		{
			LoadAssets();
		}

		private void LoadAssets()
		{
			if (backgroundTexture != null)
			{
                var resourcePath = Path.Common.PopupBGPath(Path.Common.EPopupBG.StoreFacility);
                backgroundTexture.mainTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(resourcePath);
			}
		}

        public void Initialize(FacilityMasterEntry facilityMaster, FacilityLevelMasterEntry facilityLevelMaster, UserFacilityDataEntry panelInfo,
			CityController cityController)
        {
            this.facilityMaster = facilityMaster;
            this.facilityLevelMaster = facilityLevelMaster;

            levelLabel.gradientBottom = this.facilityLevelColorDefault;
            levelValueLabel.gradientBottom = this.facilityLevelColorDefault;
            
            // タイトル
            this.titleLabel.text = this.facilityMaster.Name;
		
			// アイコン
			facilityIcon.SetFacility(this.facilityMaster.FacilityID, this.facilityLevelMaster.Level);

			// レベル
			levelValueLabel.text = CityUITools.NumericStringHalfToFull(panelInfo.FacilityLevel.ToString());


			// パラメータ
			parameterGrid.GenerateGrid(facilityMaster, facilityLevelMaster, facilityLevelMaster, isStore: true);

            // 説明文
            this.descriptionLabel.text = this.facilityMaster.Description;

            // Assigned here, so it overrides any OnDialogClosed set before Initialize;
            // confirmedClose, from the base dialog, selects which outcome runs.
            OnDialogClosed = () =>
			{
				if (confirmedClose)
				{
					OnDialogClosedYes();
				}
				else
				{
					OnDialogClosedNo();
				}
			};
        }

        #region 開始ボタン
        public void OnClickStoreButton()
        {
            // The checks are exclusive and ordered. An attacking event deck blocks storing
            // outright, and only the first matching warning is shown, so a level with both deck
            // cost and stamina bonuses warns only about deck cost.
            if (this.IsDeckOrganizedEvent())
            {
                string title = Localize.Text.Get("city.facility_store.deck_error.title");
                string description = Localize.Text.Get("city.facility_store.deck_error.description");
                // This only informs; nothing else happens here, so the store popup stays open and
                // no close is confirmed.
                AlertDialog.OpenCloseDialog(this.transform.parent, title, description, null, true, null, null, null, false);
            }
            else if (this.facilityLevelMaster.AddDeckCostMax > 0)
            {
                string title = Localize.Text.Get("city.facility_store.deck_cost_warning.title");
                string description = Localize.Text.Get("city.facility_store.deck_cost_warning.descrption");
                this.ShowWarningDialog(title, description);
            }
            else if (this.facilityLevelMaster.AddStamina > 0)
            {
                string title = Localize.Text.Get("city.facility_store.stamina_max_warning.title");
                string description = Localize.Text.Get("city.facility_store.stamina_max_warning.descrption");
                this.ShowWarningDialog(title, description);
            }
            else if (this.facilityLevelMaster.AddCharacterNum > 0)
            {
                string title = Localize.Text.Get("city.facility_store.character_num_warning.title");
                string description = Localize.Text.Get("city.facility_store.character_num_warning.descrption");
                this.ShowWarningDialog(title, description);
            }
            else
            {
                // With no bonus above zero, the popup closes as confirmed without any warning.
                this.ConfirmedClose();
            }
        }

        private void ShowWarningDialog(string title, string description)
        {
            // Captured by both lambdas: the yes callback sets it and the close handler reads it.
            // Closing the alert any other way leaves the store popup open.
            bool isConfirmed = false;
            AlertDialog dialog = AlertDialog.OpenYesNo(this.transform.parent, title, description, () =>
            {
                isConfirmed = true;
            }, null, true, null, null, null, false);
            
            dialog.OnDialogClosed = () =>
            {
                if (isConfirmed)
                {
                    ConfirmedClose();
                }
            };
        }
        #endregion

        /// <summary>
        /// Returns true when an open event has a special-feature deck that is attacking. The event
        /// decks are checked first with NPCAttackingDeckChecker, then RmcUtilityAPI is checked.
        /// </summary>
        private bool IsDeckOrganizedEvent()
        {
            EventScheduleBuilder builder = new EventScheduleBuilder();
            List<EventSchedule> schedules =  builder.BuildOpeningEventSchedules();

            if (schedules.Count > 0)
            {
                List<int> eventIds = new List<int>();
                schedules.ForEach(e => eventIds.Add(e.EventID));

                SpecialFeatureUserDeckModelBuilder deckBuilder = new SpecialFeatureUserDeckModelBuilder();
                Dictionary<byte, SpecialFeatureUserDeckModel> decks = deckBuilder.BuildAllByEventIds(eventIds);

                // The deck IDs are the keys of the event deck dictionary. With no open events
                // neither check runs and the method returns false.
                List<byte> deckIds = new List<byte>(decks.Keys);

                List<byte> npcAttackingDeckIds = NPCAttackingDeckChecker.FindAttackingDeckIDs(deckIds);
                if (0 < npcAttackingDeckIds.Count)
                {
                    return true;
                }

                // This call takes no deck list, so it is checked apart from the event deck IDs,
                // but it still runs only when some event is open.
                List<byte> rmcAttackingDeckIds = RmcUtilityAPI.FindAttackingDeckIDs();
                if (0 < rmcAttackingDeckIds.Count)
                {
                    return true;
                }
            }

            return false;
        }
    }
} // namespace
