/*
 * Collects the active CityClanSelectButton children when it starts and passes any clan ID one of
 * them reports on to its own OnClanSelected event. OnDestroy removes those subscriptions and
 * clears the outside subscribers before the base teardown runs.
 */
using UnityEngine;
using TeldaRel.Localize;

using Landetix.Dao.MutableDao;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.City
{
    /// <summary>
    /// クラン選択ウィンドウのコンポーネントです。
    /// </summary>
    public class CityClanSelectorPopup : GameDialogBase
    {
        private CityClanSelectButton[] clanSelectButtons;

        /// <summary>
        /// クランマークが選択されたときのイベント
        /// </summary>
        public event System.Action<int> OnClanSelected = delegate { };

        /// <summary>
        /// Startメソッドです。
        /// </summary>
        public void Start()
        {
            // Passing false skips inactive children, so a button that is disabled at Start never
            // gets a handler.
            clanSelectButtons = GetComponentsInChildren<CityClanSelectButton>(false);
            
            foreach (var button in clanSelectButtons)
            {
                button.OnClanSelected += ButtonOnClanSelected;
            }
        }

        protected override void OnDestroy()
        {
            foreach (var button in clanSelectButtons)
            {
                button.OnClanSelected -= ButtonOnClanSelected;
            }
            // Drops every outside subscriber, such as the profile popup's handler, so nothing
            // keeps a reference to this destroyed dialog.
            OnClanSelected = null;

            base.OnDestroy();
        }
        
        private void ButtonOnClanSelected(int value)
        {
            if (this.OnClanSelected != null)
            {
                this.OnClanSelected(value);
            }
        }
    }
}
