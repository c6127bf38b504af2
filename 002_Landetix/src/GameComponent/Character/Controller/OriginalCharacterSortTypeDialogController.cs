/*
 * Shows a full-screen dialog with four sort-type toggles (rarity, belonging, attribute, kana) and
 * reports which one the user picks. Open must be called first: it sets up the toggles and the
 * message, then shows the base dialog. Picking a toggle raises SortTypeSelected with that type and
 * closes the dialog, while OnCancelled closes it without raising anything.
 */
#pragma warning disable 1591

using System;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Character;
using UnityEngine;

namespace Landetix.GameComponent.Character.Controller
{
    /// <summary>
    /// 並び順変更ダイアログのコントローラです
    /// </summary>
    public class OriginalCharacterSortTypeDialogController : FullScreenDialogBase
    {
        [SerializeField]
        GameObject messageLabel;
        [SerializeField]
        GameObject sortTypeRarity;
        [SerializeField]
        GameObject sortTypeBelongingTo;
        [SerializeField]
        GameObject sortTypeAttribute;
        [SerializeField]
        GameObject sortTypeKana;

        /// <summary>
        /// Starts as an empty delegate so it can be raised even when nothing has subscribed.
        /// </summary>
        public event Action<SortType?> SortTypeSelected = delegate {};

        /// <summary>
        /// ダイアログを表示する
        /// </summary>
        public void Open(Landetix.Model.Character.SortType sortType)
        {
            // Only the toggle that matches the current sort type starts switched on.
            InitializeButton(sortTypeRarity, SortType.Rarity, sortType == SortType.Rarity);
            InitializeButton(sortTypeBelongingTo, SortType.BelongingTo, sortType == SortType.BelongingTo);
            InitializeButton(sortTypeAttribute, SortType.Attribute, sortType == SortType.Attribute);
            InitializeButton(sortTypeKana, SortType.Kana, sortType == SortType.Kana);
            SetMessage();

            Open();
        }

        /// <summary>
        /// キャンセルされた
        /// </summary>
        public void OnCancelled()
        {
            Close();
        }

        private void InitializeButton(GameObject button, SortType sortType, bool isOn)
        {
            var buttonController = button.GetComponent<UIToggleButtonController>();
            // The lambda captures this call's sortType, so each toggle reports its own type.
            buttonController.Clicked += () => MySortTypeSelected(sortType);
            buttonController.Initialize(GetSortTypeLabel(sortType), isOn);
        }

        void MySortTypeSelected(SortType sortType)
        {
            SortTypeSelected(sortType);
            Close();
        }

        void SetMessage()
        {
            messageLabel.GetComponent<UILabel>().text = GetMessage();
        }

        private string GetMessage()
        {
            return TeldaRel.Localize.Text.Get("deck.organize.ui.sort_type_dialog.message");
        }

        private string GetSortTypeLabel(SortType sortType)
        {
            // The key ends in the enum's numeric value, so a type whose byte value is 2 reads
            // deck.organize.ui.sort_type.2.
            return TeldaRel.Localize.Text.Get(string.Format("deck.organize.ui.sort_type.{0}", (byte)sortType));
        }
    }
}
