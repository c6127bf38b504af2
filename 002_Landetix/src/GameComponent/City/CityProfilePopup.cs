/*
 * Profile popup. When it starts, it shows the user's name and rank, the first character of the
 * current deck with its stats, and the favorite clan. It subscribes to the message selector, and a
 * message choice writes the new message ID to the user model and triggers HeapManager's dirty-data
 * update. ShowClanSelector opens the clan picker, and the clan it reports is written as the
 * favorite clan, shown, and handed to the same update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TeldaRel;
using TeldaRel.Localize;
using TeldaRel.Transaction;

using Landetix.Model;
using Landetix.Model.City;
using Landetix.Model.Deck;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MutableDao;
using static Landetix.Library.Resource.Path; using Path = Landetix.Library.Resource.Path;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Character;
using Landetix.GameComponent.Character.Controller;
using Landetix;

namespace Landetix.GameComponent.City
{
    /// <summary>
    /// プロフィールウィンドウのコンポーネントです。
    /// </summary>
    public class CityProfilePopup : FacilityPopupBase
    {
        #region インスペクター
        [SerializeField]
        private UILabel userName = null;

        [SerializeField]
        private UILabel userRank = null;

        [SerializeField]
        private UILabel level = null;

        [SerializeField]
        private UILabel life = null;

        [SerializeField]
        private UILabel attack = null;

        [SerializeField]
        private UILabel defense = null;

        [SerializeField]
        private UILabel wisdom = null;

        [SerializeField]
        private UILabel clanName = null;

        [SerializeField]
        private ClanMark clanMark = null;

        [SerializeField]
        private ListUserCharacterController characterIcon = null;

        [SerializeField]
        private UserProfileMessageSelector messageSelector = null;

        [SerializeField]
        private CityClanSelectorPopup clanSelectorPopupPrefab = null;
        #endregion

        #region ユニティコールバック
        private void Start()
        {
            // OnDestroy removes this handler with a new delegate for the same method on the same
            // instance. Delegate equality compares target and method, so that removal matches this
            // subscription.
            messageSelector.OnMessageSelected += new System.Action<uint>(OnMessageUpdated);

            InitializeData();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            this.messageSelector.OnMessageSelected -= new System.Action<uint>(OnMessageUpdated);
        }
        #endregion

        #region イベント
        /// <summary>
        /// クラン選択ボタンがクリックされたときのイベント
        /// </summary>
        public void ShowClanSelector()
        {
            if (this.clanSelectorPopupPrefab == null)
            {
                Debug.LogWarning("ClanSelectorPopupPrefab is null");
                return;
            }

            // The selector is opened through GameDialogFactory with this popup's object passed
            // along. The handler is attached before Open so that no selection is missed.
            CityClanSelectorPopup clanSelectorPopup = GameDialogFactory.OpenDialog<CityClanSelectorPopup>(gameObject, clanSelectorPopupPrefab.gameObject);

            if (clanSelectorPopup != null)
            {
                clanSelectorPopup.OnClanSelected += OnClanUpdated;
                clanSelectorPopup.Open();
            }
        }
        #endregion

        #region プライベートメソッド
        /// <summary>
        /// 初期化処理です。
        /// </summary>
        private void InitializeData()
        {
            var userModel = ModelFacade.Get<UserModel>();

            userName.text = userModel.Name;
            userRank.text = userModel.Rank.ToString();

            // Only the first character in the current deck is shown. Its level and stats are
            // filled in only when the deck has at least one character.
            var deckModel = new UserDeckModelBuilder().BuildByID(userModel.CurrentDeckID, null);

            if (deckModel.AllCharacters.Count > 0)
            {
                IOrganizedUserCharacter character = deckModel.AllCharacters[0];

                IEnumerator initializer = characterIcon.GetInitializer(CachedResourceManager.Instance.ResourceCache, character, null, null);
                // Runs the icon initializer to the end within this call, so any yielded steps
                // finish in the same frame instead of spread over several frames.
                while (initializer.MoveNext()) { }

                level.text = Text.Get("fraction", character.CharacterLevel, character.CharacterMaxLevel);
                life.text = character.Life.ToString();
                attack.text = character.Attack.ToString();
                defense.text = character.Defense.ToString();
                wisdom.text = character.Wisdom.ToString();
            }
            else
            {
                // With an empty deck, the level and stat labels keep whatever text the prefab has.
                Debug.LogWarning("Deck has no characters. CurrentDeckID=[" + userModel.CurrentDeckID + "]");
            }

            SetClanDataByID(userModel.FavoriteClanID);
        }

        /// <summary>
        /// クランIDをもとにクラン名とクランマークを変更します。
        /// </summary>
        /// <param name="clanID">クランID</param>
        private void SetClanDataByID(uint clanID)
        {
            var clanModel = new Model.Clan.ClanBuilder().BuildByClanID(clanID);
            this.clanName.text = clanModel.Name;
            this.clanMark.SetClanMarkByClanID(clanID);
        }

        /// <summary>
        /// クランが選択されたときのイベントです。
        /// </summary>
        /// <param name="clanID">クランID</param>
        private void OnClanUpdated(int clanID)
        {
            var cityModel = ModelFacade.Get<CityModel>();

            // The selector reports an int, which is stored as the uint favorite clan ID. The
            // stored value is then read back to refresh the clan name and mark.
            cityModel.UserModel.FavoriteClanID = (uint)clanID;

            SetClanDataByID(cityModel.UserModel.FavoriteClanID);

            // Triggers HeapManager's dirty-data update after the model change.
            HeapManager.UpdateDirtyDao(false, null, true);
        }

        /// <summary>
        /// メッセージが選択されたときのイベントです。
        /// </summary>
        private void OnMessageUpdated(uint messageID)
        {
            var cityModel = ModelFacade.Get<CityModel>();

            // Unlike the clan change, the label is not refreshed here, because the selected
            // message is already centered in the selector's list.
            cityModel.UserModel.MessageID = messageID;
            HeapManager.UpdateDirtyDao(false, null, true);
        }
        #endregion
    }
}
