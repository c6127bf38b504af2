/*
 * Shows a popup listing the facilities unlocked by a castle level-up. Assigning UnlockedFacilities
 * hides every serialized cell, then shows and fills one cell per entry, up to the smaller of the
 * two counts. On Start the background texture is loaded from the resource cache if a texture slot
 * is assigned. Closing runs base.PrepareClose first and then the callback given through
 * SetCloseAction.
 */
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using static Landetix.Library.Resource.Path; using Path = Landetix.Library.Resource.Path;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using System;
using UnityEngine;

namespace Landetix.GameComponent.City
{

    //============================================================================
    /// <summary>
    /// 城レベルアップ時に解禁された施設表示ポップアップ
    /// </summary>
    public class CastleLevelUpFacilityPopup : GameDialogBase
    {
        #region プロパティ

        public List<FacilityBuildMaxMasterEntry> UnlockedFacilities
        {
            get { return unlockedFacilities; }
            set
            {
                unlockedFacilities = value;

                // Hiding every cell first clears rows left over from an earlier assignment, so a
                // shorter list doesn't leave stale cells visible.
                foreach (var cell in facilityCells)
                {
                    cell.gameObject.SetActive(false);
                }

                // Stops at whichever count is smaller: with 5 cells and 3 facilities, cells 3 and
                // 4 stay hidden; with 3 cells and 5 facilities, the last two facilities are not
                // shown.
                for (int i = 0; i < facilityCells.Length && i < unlockedFacilities.Count; ++i)
                {
                    facilityCells[i].gameObject.SetActive(true);
                    facilityCells[i].SetBuildMaxMasterEntry(unlockedFacilities[i]);
                }
            }
        }

        [SerializeField]
        private CityFacilityCell[] facilityCells;

        [SerializeField]
        private UITexture backgroundTexture;

        #endregion

        #region 非パブリック変数

        private List<FacilityBuildMaxMasterEntry> unlockedFacilities;

        #endregion

        #region パブリック関数

        /// <summary>
        /// Start
        /// </summary>
        private void Start()
        {
            LoadAssets();
        }

        // テクスチャ読み込み
        private void LoadAssets()
        {
            if (backgroundTexture != null)
            {
                string path = Landetix.Library.Resource.Path.Common.PopupBGPath(Landetix.Library.Resource.Path.Common.EPopupBG.CastleLevelUpFacility);
                backgroundTexture.mainTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(path);
            }
        }

        #endregion

        /// <summary>
        /// Starts as an empty delegate so PrepareClose can invoke it without a check when no
        /// callback was ever set.
        /// </summary>
        private Action onCloseAction = delegate
        {
        };

        public void SetCloseAction(Action onCloseAction)
        {
            this.onCloseAction = onCloseAction;
        }

        protected override void PrepareClose()
        {
            base.PrepareClose();
            // Runs after the base close preparation, so the callback sees the dialog already
            // preparing to close.
            onCloseAction();
        }
    }
}
