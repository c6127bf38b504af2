/*
 * Shows the name and mark of the clan whose ID is set in the inspector, and reports that ID
 * through OnClanSelected when the button is clicked. Start reads the clan data once. OnClicked
 * clears the event after raising it, so each button reports its selection at most once.
 */
using UnityEngine;

namespace Landetix.GameComponent.City
{
    /// <summary>
    /// クラン選択ボタンのコンポーネントです。
    /// </summary>
    public class CityClanSelectButton : GameBehaviour
    {
        #region インスペクター
        [SerializeField]
        private int clanID = new int();

        [SerializeField]
        private UILabel clanName = null;

        [SerializeField]
        private Common.UI.ClanMark clanMark = null;
        #endregion

        #region イベント
        /// <summary>
        /// クランマークが選択されたときのイベント
        /// </summary>
        public event System.Action<int> OnClanSelected = delegate { };
        #endregion

        #region ユニティコールバック
        /// <summary>
        /// Startメソッドです。
        /// </summary>
        public void Start()
        {
            // The inspector value is an int, and it is cast to uint for the clan builder and for
            // the mark lookup below.
            var clan = new Model.Clan.ClanBuilder().BuildByClanID((uint)clanID);
            this.clanName.text = clan.Name;
            this.clanMark.SetClanMarkByClanID((uint)clanID);
        }
        #endregion

        #region イベントハンドラ
        /// <summary>
        /// クランマークがクリックされたときのイベントハンドラ
        /// </summary>
        public void OnClicked()
        {
            if (this.OnClanSelected != null)
            {
                this.OnClanSelected(this.clanID);
                // Once cleared, the null check above makes every later click do nothing.
                this.OnClanSelected = null;
            }
        }
        #endregion
    }
}
