/*
 * Fills one row describing a facility build-limit entry. The row shows the facility icon at level
 * 1 and the name and description from facility master data. Unless the entry is the facility's
 * first, it also shows a line from the previous build count to the new one. That line's format
 * comes from the count label's designer text captured in Awake, so Awake must run before
 * SetBuildMaxMasterEntry.
 */
using TeldaRel.Localize;
using Landetix.Dao.MasterData;
using Landetix.Model;
using Landetix.Model.City;
using UnityEngine;

namespace Landetix.GameComponent.City
{
    //============================================================================
    /// <summary>
    /// 施設アップグレードポップアップのアイテムの処理
    /// </summary>
    public class CityFacilityCell : GameBehaviour
    {
        #region プロパティ

        [SerializeField]
        private FacilityIcon facilityIcon;

        [SerializeField]
        private UILabel facilityName;

        [SerializeField]
        private UILabel description;

        [SerializeField]
        private UILabel countDescription;

        [SerializeField]
        private UILabel countValue;

        #endregion

        #region 非パブリック変数

        /// <summary>
        /// Format string copied from countValue's initial text. Index {0} receives the previous
        /// build count and {1} the new one.
        /// </summary>
        private string countFormat;

        #endregion

        #region パブリック関数

        public void SetBuildMaxMasterEntry(FacilityBuildMaxMasterEntry entry)
        {
            var cityModel = ModelFacade.Get<CityModel>();
            var masterData = cityModel.GetFacilityMasterData(entry.FacilityID);

            facilityIcon.SetFacility(entry.FacilityID, 1);
            facilityName.text = masterData.Name;
            description.text = masterData.Description;

            bool firstData = cityModel.IsFirstFacilityBuildMaxMasterData(entry);

            if (!firstData)
            {
                // Previous entry is looked up one rank and one castle level lower; e.g. an entry
                // at rank 3 and castle level 5 is compared with rank 2, castle level 4.
                var previous = cityModel.GetFacilityBuildMaxMasterData(entry.FacilityID, entry.Rank - 1, entry.CastleLevel - 1);
                this.countValue.text = string.Format(countFormat, previous.BuildMaxCount, entry.BuildMaxCount);
                countDescription.gameObject.SetActive(true);
                countValue.gameObject.SetActive(true);
            }
            else
            {
                // A first entry has no earlier count to compare with, so both count labels are
                // hidden.
                countDescription.gameObject.SetActive(false);
                countValue.gameObject.SetActive(false);
            }
        }

        #endregion

        #region Unity イベント関数

        private void Awake()
        {
            countFormat = countValue.text;
        }

        #endregion
    }
}
