/*
 * Fills a summary of the player's rank, fame, deck cost, unit count, resource production and
 * per-weapon stat bonuses from the user and city models when it starts. Buttons on the popup can
 * call OpenNextFacilityPopup. It hides this popup, opens the next-facility dialog as a sibling
 * with the anchor that was saved by SetAnchor, and shows this popup again when that dialog closes.
 */
using TeldaRel;
using TeldaRel.Localize;
using TeldaRel.Transaction;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix;
using static Landetix.Library.Resource.Path; using Path = Landetix.Library.Resource.Path;
using Landetix.Model;
using Landetix.Model.City;
using UnityEngine;

namespace Landetix.GameComponent.City
{
    /// <summary>
    /// 国力ポップアップ。
    /// </summary>
    public class CityNationalPowerPopup : CityDialogBase
    {
        [SerializeField]
        private UILabel userRank = null;

        [SerializeField]
        private UILabel userFame = null;

        [SerializeField]
        private UILabel team1Cost = null;

        [SerializeField]
        private UILabel team2Cost = null;

        [SerializeField]
        private UILabel unitCount = null;

        [SerializeField]
        private UILabel moneySpeed = null;

        [SerializeField]
        private UILabel moneyMax = null;

        [SerializeField]
        private UILabel materialSpeed = null;

        [SerializeField]
        private UILabel materialMax = null;

        [SerializeField]
        private UILabel horseAtk = null;

        [SerializeField]
        private UILabel horseDef = null;

        [SerializeField]
        private UILabel horseInt = null;

        [SerializeField]
        private UILabel spearAtk = null;

        [SerializeField]
        private UILabel spearDef = null;

        [SerializeField]
        private UILabel spearInt = null;

        [SerializeField]
        private UILabel bowAtk = null;

        [SerializeField]
        private UILabel bowDef = null;

        [SerializeField]
        private UILabel bowInt = null;

        [SerializeField]
        private UILabel gunAtk = null;

        [SerializeField]
        private UILabel gunDef = null;

        [SerializeField]
        private UILabel gunInt = null;

        [SerializeField]
        private GameObject NextRankInfoRoot = null;

        [SerializeField]
        private GameObject MaxRankInfoRoot = null;

        [SerializeField]
        private GameObject cityNextFacilityPrefab = null;

        [SerializeField]
        private UITexture bgTexture = null;

        [SerializeField]
        private UIButton facilityUnlockPopupButton = null;

        /// <summary>
        /// Set by SetAnchor so the next-facility dialog can be anchored to the same target.
        /// </summary>
        private Transform anchorTransform = null;

        /// <summary>
        /// 次の解放施設を表示するポップアップを開きます。
        /// </summary>
        public void OpenNextFacilityPopup()
        {
            if (this.cityNextFacilityPrefab == null)
            {
                Debug.LogWarning("CityNextFacilityPrefab is null");
                return;
            }

            // The touch guard key is this class's name. It blocks input while the hide animation
            // plays and is released in the callback below, before the child dialog is created.
            var touchGuardKey = this.GetType().Name;

            TouchGuardManager.Guard(touchGuardKey);
            this.Hide(
                () =>
                {
                    TouchGuardManager.Unguard(touchGuardKey);

                    // The new dialog is placed under this popup's parent with an identity local
                    // transform, and it takes this popup's layer so the same camera draws it.
                    var nextFacilityPopupGO = GameObject.Instantiate(this.cityNextFacilityPrefab) as GameObject;
                    nextFacilityPopupGO.transform.parent = gameObject.transform.parent;
                    nextFacilityPopupGO.transform.localScale = Vector3.one;
                    nextFacilityPopupGO.transform.localPosition = Vector3.zero;
                    nextFacilityPopupGO.transform.localRotation = Quaternion.identity;
                    NGUITools.SetLayer(nextFacilityPopupGO, gameObject.layer);

                    var nextFacilityPopupDialog = nextFacilityPopupGO.GetComponent<GameDialogBase>();
                    nextFacilityPopupDialog.SetAnchor(anchorTransform);
                    // LateOpen is called after the anchor is set, so the dialog opens already
                    // anchored.
                    nextFacilityPopupDialog.LateOpen(null);

                    // When the child dialog closes, this popup plays its show animation again.
                    // isFullyVisible is true again once that animation ends.
                    nextFacilityPopupDialog.OnDialogClosed += () => { this.Show(); };
                });
        }

        public override void SetAnchor(Transform anchorTarget)
        {
            // The target is stored before calling the base method so that OpenNextFacilityPopup
            // can reuse it later.
            this.anchorTransform = anchorTarget;
            base.SetAnchor(anchorTarget);
        }

        private void Start()
        {
            this.LoadAssets();
            this.InitializeData();
            var cityModel = ModelFacade.Get<CityModel>();
            // The facility button is enabled only when at least one facility is still locked at
            // the current main castle level.
            var canOpenFacility = cityModel.GetLockedFacilities(cityModel.GetMainCastleLevel()).Count > 0;
            facilityUnlockPopupButton.isEnabled = canOpenFacility;
        }

        private void LoadAssets()
        {
            var BGPath = Library.Resource.Path.Common.PopupBGPath(Library.Resource.Path.Common.EPopupBG.TywSmallLayout0);
            this.bgTexture.mainTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(BGPath);
        }

        private void InitializeData()
        {
            var userModel = ModelFacade.Get<UserModel>();
            var cityModel = ModelFacade.Get<CityModel>();
            var cityParams = cityModel.GetCityParams();
            var userCharacterDao = (UserCharacterData)HeapManager.Get(typeof(UserCharacterData).ToString());
            // If no character data object is found in the heap, the owned count shows as 0.
            var currentCharacterCount = (userCharacterDao == null) ? 0 : userCharacterDao.Entries<UserCharacterDataEntry>().Count;
            var rank = userModel.Rank;
            var rankMax = userModel.RankMax;

            this.userRank.text = rank.ToString();
            // Below the maximum rank, the fame label shows the honor still needed for the next
            // rank. For example, RequiredHonor 500 and Honor 320 show 180, and a missing master
            // entry shows 0. At the maximum rank, userFame is not written and only the max-rank
            // section is shown.
            if (rank < rankMax)
            {
                this.NextRankInfoRoot.SetActive(true);
                this.MaxRankInfoRoot.SetActive(false);
                
                var rankMaster = (Dao.MasterData.RankMaster)HeapManager.Get(typeof(Dao.MasterData.RankMaster).ToString());
                var nextRankMaster = rankMaster.FindFromRank(userModel.Rank + 1);
                this.userFame.text = (nextRankMaster != null) ? (nextRankMaster.RequiredHonor - userModel.Honor).ToString() : "0";
            }
            else
            {
                this.MaxRankInfoRoot.SetActive(true);
                this.NextRankInfoRoot.SetActive(false);
            }
            this.team1Cost.text = userModel.DeckCostMax.ToString();
            // UserModelから取れるようになるまでは、team1と同じ値にしておく
            this.team2Cost.text = userModel.DeckCostMax.ToString();
            // Shown as owned/limit, for example 12/50.
            this.unitCount.text = string.Format("{0}/{1}", currentCharacterCount, userModel.CharacterNum.ToString());
            this.moneySpeed.text = cityParams.MoneyGenerateSpeed.ToString();
            this.moneyMax.text = cityParams.MaxMoneyStock.ToString();
            this.materialSpeed.text = cityParams.MaterialGenerateSpeed.ToString();
            this.materialMax.text = cityParams.MaxMaterialStock.ToString();

            this.horseAtk.text = BuffToString(cityParams.HorseParams.Atk);
            this.horseDef.text = BuffToString(cityParams.HorseParams.Def);
            this.horseInt.text = BuffToString(cityParams.HorseParams.Int);

            this.spearAtk.text = BuffToString(cityParams.SpearParams.Atk);
            this.spearDef.text = BuffToString(cityParams.SpearParams.Def);
            this.spearInt.text = BuffToString(cityParams.SpearParams.Int);

            this.bowAtk.text = BuffToString(cityParams.BowParams.Atk);
            this.bowDef.text = BuffToString(cityParams.BowParams.Def);
            this.bowInt.text = BuffToString(cityParams.BowParams.Int);

            this.gunAtk.text = BuffToString(cityParams.GunParams.Atk);
            this.gunDef.text = BuffToString(cityParams.GunParams.Def);
            this.gunInt.text = BuffToString(cityParams.GunParams.Int);
        }

        /// <summary>
        /// Formats a percentage bonus to one decimal place, using the localized percent_num text.
        /// For example, 2.5 becomes "+" followed by that text built from "2.5". Any positive value,
        /// even 0.04, takes the plus branch and formats as 0.0. An exact zero shows the bonus_none
        /// text instead.
        /// </summary>
        private string BuffToString(float buffAmount)
        {
            if (buffAmount > 0)
            {
                return "+" + Text.Get("percent_num", new object[] { buffAmount.ToString("0.0") });
            }
            else if (buffAmount < 0)
            {
                return "-" + Text.Get("percent_num", new object[] { buffAmount.ToString("0.0") });
            }
            else
            {
                return Text.Get("bonus_none");
            }
        }
    }
}
