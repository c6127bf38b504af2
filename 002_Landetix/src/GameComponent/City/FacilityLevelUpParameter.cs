/*
 * Builds the before-and-after stat comparison for the facility upgrade popup. SetParameter picks
 * the stats that matter for the facility type and calls SetParam for each one. SetParam adds a row
 * only when the old and new values differ, and appends to four newline-separated strings: title,
 * previous, separator and new. Because all four grow together, their lines stay aligned across the
 * labels. Facility types other than the three handled leave every label empty.
 */
using TeldaRel.Localize;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.City
{
    //============================================================================
    /// <summary>
    /// 施設アップグレードポップアップのパラメーター処理
    /// </summary>
    public class FacilityLevelUpParameter : GameBehaviour
    {
        #region プロパティ

        [SerializeField]
        private UILabel refTitle;

        [SerializeField]
        private UILabel refNewValue;

        [SerializeField]
        private UILabel refPrevValue;

        [SerializeField]
        private UILabel refSeparater;

        /// <summary>
        /// Localization key for the separator text placed between the old and new value on each
        /// row.
        /// </summary>
        [SerializeField]
        private string splitterKey;

        #endregion

        #region パブリック関数

        public void SetParameter(FacilityMasterEntry facilityMaster, FacilityLevelMasterEntry currentValue, FacilityLevelMasterEntry levelUpValue)
        {
            var title = string.Empty;
            var prevValue = string.Empty;
            var newValue = string.Empty;

            var splitter = string.Empty;

            switch (facilityMaster.FacilityType)
            {
            case FacilityMasterEntry.Type.MaterialMaker:
                // A missing current or level-up entry counts as 0 for every stat. Each call
                // resolves to the int or float SetParam overload by the stat's type.
                SetParam(ref title, ref prevValue, ref newValue, ref splitter, currentValue != null ? currentValue.MaxStock : 0, levelUpValue != null ? levelUpValue.MaxStock : 0, Text.Get("meterial_storage"));
                SetParam(ref title, ref prevValue, ref newValue, ref splitter, currentValue != null ? currentValue.GenerateSpeed : 0, levelUpValue != null ? levelUpValue.GenerateSpeed : 0, Text.Get("meterial_production"));
                break;
            case FacilityMasterEntry.Type.MoneyMaker:
                SetParam(ref title, ref prevValue, ref newValue, ref splitter, currentValue != null ? currentValue.MaxStock : 0, levelUpValue != null ? levelUpValue.MaxStock : 0, Text.Get("money_storage"));
                SetParam(ref title, ref prevValue, ref newValue, ref splitter, currentValue != null ? currentValue.GenerateSpeed : 0, levelUpValue != null ? levelUpValue.GenerateSpeed : 0, Text.Get("money_production"));
                break;
            case FacilityMasterEntry.Type.History:
                SetParam(ref title, ref prevValue, ref newValue, ref splitter, currentValue != null ? currentValue.AddStamina : 0, levelUpValue != null ? levelUpValue.AddStamina : 0, Text.Get("stamina"));
                SetParam(ref title, ref prevValue, ref newValue, ref splitter, currentValue != null ? currentValue.AddDeckCostMax : 0, levelUpValue != null ? levelUpValue.AddDeckCostMax : 0, Text.Get("organization_cost"));
                SetParam(ref title, ref prevValue, ref newValue, ref splitter, currentValue != null ? currentValue.AddCharacterNum : 0, levelUpValue != null ? levelUpValue.AddCharacterNum : 0, Text.Get("generals_max"));
                SetParam(ref title, ref prevValue, ref newValue, ref splitter, currentValue != null ? currentValue.AddItemMax : 0, levelUpValue != null ? levelUpValue.AddItemMax : 0, Text.Get("item_max"));

                // Labels and visibility flags are paired by index, and the loop bound of 4 matches
                // both. Every enabled unit type adds HP, Atk, Def and Int rows built from the same
                // level values; only the label prefix differs.
                var labels = new string[] { "type_bow", "type_spear", "type_horse", "type_gun" };
                var visibilities = new List<bool> { facilityMaster.IsPowerUpBow, facilityMaster.IsPowerUpSpear, facilityMaster.IsPowerUpHorse, facilityMaster.IsPowerUpGun };

                for (int i = 0; i < 4; ++i)
                {
                    if (visibilities[i])
                    {
                        SetParam(ref title, ref prevValue, ref newValue, ref splitter, currentValue != null ? currentValue.HP : 0, levelUpValue != null ? levelUpValue.HP : 0, Text.Get(labels[i]) + Text.Get("hp"));
                        SetParam(ref title, ref prevValue, ref newValue, ref splitter, currentValue != null ? currentValue.Atk : 0, levelUpValue != null ? levelUpValue.Atk : 0, Text.Get(labels[i]) + Text.Get("atk"));
                        SetParam(ref title, ref prevValue, ref newValue, ref splitter, currentValue != null ? currentValue.Def : 0, levelUpValue != null ? levelUpValue.Def : 0, Text.Get(labels[i]) + Text.Get("def"));
                        SetParam(ref title, ref prevValue, ref newValue, ref splitter, currentValue != null ? currentValue.Int : 0, levelUpValue != null ? levelUpValue.Int : 0, Text.Get(labels[i]) + Text.Get("int"));
                    }
                }
                break;
            }

            refTitle.text = title;

            // The previous-value and separator labels are optional, but the title and new-value
            // labels must be assigned.
            if (refPrevValue != null)
            {
                refPrevValue.text = prevValue;
            }

            if (refSeparater != null)
            {
                refSeparater.text = splitter;
            }

            refNewValue.text = newValue;
        }

        private void SetParam(ref string title, ref string paramOld, ref string paramNew, ref string splitters, int oldValue, int newValue, string label)
        {
            // Unchanged stats add no row; e.g. stamina 5 before and 5 after is skipped entirely.
            if (oldValue != newValue)
            {
                title += (title.Length > 0 ? "\n" : string.Empty) + label;
                paramOld += (paramOld.Length > 0 ? "\n" : string.Empty) + "+" + oldValue;
                splitters += (splitters.Length > 0 ? "\n" : string.Empty) + Text.Get(splitterKey);
                // Old values get a leading "+". A new value of 0 is shown as "-"; e.g. 3 to 0
                // gives "+3" and "-", while 3 to 5 gives "+3" and "5".
                paramNew += (paramNew.Length > 0 ? "\n" : string.Empty) + (newValue == 0 ? "-" : newValue.ToString());
            }
        }

        private void SetParam(ref string title, ref string paramOld, ref string paramNew, ref string splitters, float oldValue, float newValue, string label)
        {
            // Uses exact float equality, so only values that are bit-for-bit equal are skipped.
            if (oldValue != newValue)
            {
                title += (title.Length > 0 ? "\n" : string.Empty) + label;
                paramOld += (paramOld.Length > 0 ? "\n" : string.Empty) + "+" + Text.Get("percent_num", oldValue.ToString("0.0"));
                splitters += (splitters.Length > 0 ? "\n" : string.Empty) + Text.Get(splitterKey);
                // Both values are formatted to one decimal and passed through the percent_num
                // text. The new value also gets "+" and is wrapped in yellow color markup, or
                // shown as "-" when it is 0.
                paramNew += (paramNew.Length > 0 ? "\n" : string.Empty) + (newValue == 0 ? "-" : "[" + GameColor.Hex.Yellow + "]+" + Text.Get("percent_num", newValue.ToString("0.0")) + "[-]");
            }
        }

        #endregion
    }
}
