/*
 * Shows a popup listing the facilities that are still locked at the current main castle level.
 * PrepareOpen builds the list once, guarded by isBuildUnlockList. It creates one
 * CityFacilityUnlockCell per model under the grid, or shows a localized message when there are
 * none. Every call then repositions the grid, resets the scroll and zeroes its AnimatedAlpha.
 * OnOpen plays the "GridFadein" animation when the scroll view has one, and Start separately loads
 * the background texture from the resource cache.
 */
using System.Collections.Generic;
using UnityEngine;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.City;
using static Landetix.Library.Resource.Path;
using Path = Landetix.Library.Resource.Path;

namespace Landetix.GameComponent.City
{
	
	public class CityFacilityUnlockPopup : CityDialogBase
	{
		[SerializeField]
		GameObject cityFacilityUnlockCellPrefab;
		[SerializeField]
		UIScrollView scrollView;
		[SerializeField]
		UIGrid grid;
        [SerializeField]
        GameObject noUnlockedFacilityLabel;
        [SerializeField]
        UITexture backgroundTexture = null;

        /// <summary>
        /// Set after the first build so that repeated opens do not add duplicate cells; only the
        /// layout reset at the end of BuildUnlockList runs again.
        /// </summary>
        private bool isBuildUnlockList;

		protected override void PrepareOpen()
		{
			base.PrepareOpen();
			this.BuildUnlockList();
		}

        protected override void OnOpen()
        {
            base.OnOpen();

            var animation = scrollView.GetComponent<Animation>();
            if (animation != null)
            {
                animation.Play("GridFadein");
            }
        }

        private void Start()
        {
            LoadAssets();
        }

		private void LoadAssets()
		{
			if (backgroundTexture != null)
			{
                var resourcePath = Path.Common.PopupBGPath(Path.Common.EPopupBG.FacilityUnlock);
                backgroundTexture.mainTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(resourcePath);
			}
		}

        /// <summary>
        /// 解除リストを表示する
        /// </summary>
        public void BuildUnlockList()
        {
            if (!this.isBuildUnlockList)
            {
                noUnlockedFacilityLabel.SetActive(false);

                CityModel cityModel = ModelFacade.Get<CityModel>();

                // These are the locked facility masters for the current main castle level; an
                // empty list takes the no-unlock message branch.
                List<FacilityBuildMaxMasterEntry> masters = cityModel.GetLockedFacilities(cityModel.GetMainCastleLevel());

                if (masters.Count > 0)
                {
                    CityFacilityUnlockModelBuilder builder = new CityFacilityUnlockModelBuilder();
                    List<CityFacilityUnlockModel> models = builder.BuildByMaster(masters);

                    foreach (CityFacilityUnlockModel model in models)
                    {
                        CityFacilityUnlockCell cell = this.ConstructCell(model);
                        // Parenting the cell to the grid lets Reposition lay it out, and the local
                        // scale is reset to one after the reparenting.
                        cell.transform.parent = this.grid.gameObject.transform;
                        cell.transform.localScale = Vector3.one;
                    }

                }
                else
                {
                    this.noUnlockedFacilityLabel.GetComponent<UILabel>().text = TeldaRel.Localize.Text.Get("city.facility_unlock_list.no_unlock_msg");
                    this.noUnlockedFacilityLabel.SetActive(true);
                }

                this.isBuildUnlockList = true;
            }

            this.grid.Reposition();
            this.scrollView.ResetPosition();

            AnimatedAlpha alpha = this.scrollView.GetComponent<AnimatedAlpha>();
            if (alpha !=  null)
            {
                // Zeroed on every call, including repeat opens, so the list starts fully
                // transparent.
                alpha.alpha = 0;
            }
        }

        /// <summary>
        /// UI要素を作って返す
        /// </summary>
        private CityFacilityUnlockCell ConstructCell(CityFacilityUnlockModel model)
        {
            // The instance is created without a parent; BuildUnlockList attaches it to the grid
            // afterwards.
            GameObject cellGO = GameObject.Instantiate(this.cityFacilityUnlockCellPrefab) as GameObject;
            CityFacilityUnlockCell cell = cellGO.GetComponent<CityFacilityUnlockCell>();
            cell.Initialize(model);

            return cell;
        }
	}
}
