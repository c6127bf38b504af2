/*
 * Runs the dialog for choosing a sort type and an ascending or descending order for owned
 * characters. Open stores the current type and order, sets up the order toggles and the thirteen
 * sort buttons, plays the OK and cancel sprite tweens forward, and shows the dialog. Clicks change
 * only currentSortType and currentOrder. OnOK reports them through SortTypeSelected and closes,
 * while OnCancelled slides the frame down and closes without reporting. When a recommended sort
 * type other than Date is set, an extra recommend button appears, and choosing it switches both
 * order toggles off and disables them.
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
    public class UserCharacterSortTypeDialogController : GameDialogBase
    {
        [SerializeField]
        GameObject dialogFrame;
        [SerializeField]
        GameObject ascendingOrder;
        [SerializeField]
        GameObject descendingOrder;
        [SerializeField]
        GameObject sortTypeDate;
        [SerializeField]
        GameObject sortTypeRarity;
        [SerializeField]
        GameObject sortTypeLife;
        [SerializeField]
        GameObject sortTypeDefense;
        [SerializeField]
        GameObject sortTypeCost;
        [SerializeField]
        GameObject sortTypeBelongingTo;
        [SerializeField]
        GameObject sortTypeLevel;
        [SerializeField]
        GameObject sortTypeCharacterType;
        [SerializeField]
        GameObject sortTypeAttribute;
        [SerializeField]
        GameObject sortTypeAttack;
        [SerializeField]
        GameObject sortTypeWisdom;
        [SerializeField]
        GameObject sortTypeKana;
        [SerializeField]
        GameObject sortTypeLuck;
        [SerializeField]
        GameObject sortTypeRecommend;
        [SerializeField]
        GameObject cancelSprite;
        [SerializeField]
        GameObject okSprite;
        [SerializeField]
        UIAnchorPresetter ascAnchorPresetter;
        [SerializeField]
        UIAnchorPresetter descAnchorPresetter;

        /// <summary>
        /// This is the working selection; button clicks change it and it is reported only on OK.
        /// </summary>
        Model.Character.SortType currentSortType;
        Model.Character.Order currentOrder;
        /// <summary>
        /// A value of Date here means no recommendation. The value set by the three-argument Open
        /// stays until it is set again, because the two-argument Open does not touch it.
        /// </summary>
        Model.Character.SortType recommendedSortType;

        /// <summary>
        /// The empty delegate default lets it be raised even when nothing has subscribed.
        /// </summary>
        public event Action<SortType?, Order?> SortTypeSelected = delegate {};

        /// <summary>
        /// ダイアログを表示する
        /// </summary>
        public void Open(Landetix.Model.Character.SortType sortType, Landetix.Model.Character.Order order)
        {
            // Stored first, so the order-toggle setup and later clicks work from these values.
            currentSortType = sortType;
            currentOrder = order;
            // The order toggles are set from currentOrder, so currentOrder must already be
            // assigned here.
            InitializeOrderButtons(ascendingOrder.GetComponent<UIToggleButtonController>(), descendingOrder.GetComponent<UIToggleButtonController>());
            InitializeAllButtons(sortType);

            var okSpriteTween = okSprite.GetComponent<TweenScale>();
            var cancelSpriteTween = cancelSprite.GetComponent<TweenScale>();
            // Played forward on open and reversed on OK or cancel.
            okSpriteTween.PlayForward();
            cancelSpriteTween.PlayForward();

            // The base dialog is shown last, after every toggle reflects the current state.
            Open();
        }

        /// <summary>
        /// ダイアログを表示する(おすすめボタン)
        /// </summary>
        public void Open(Landetix.Model.Character.SortType sortType, Landetix.Model.Character.Order order, Landetix.Model.Character.SortType recommendedSortType)
        {
            // Set before calling Open, since InitializeAllButtons reads it there.
            this.recommendedSortType = recommendedSortType;
            Open(sortType, order);
        }

        void InitializeOrderButtons(UIToggleButtonController ascController, UIToggleButtonController descController)
        {
            // Clicking Asc records the order, then updates the pair so only one of them is on.
            ascController.Clicked += () => 
            {
                // currentOrder is updated before the visuals, so OnOK reports the order that was
                // clicked.
                currentOrder = Model.Character.Order.Asc;
                OnClickedOrderButton(ascController, descController);
            };
            ascController.Initialize(string.Empty, currentOrder == Model.Character.Order.Asc);
            if (currentOrder == Model.Character.Order.Asc)
            {
                // The toggle for the current order gets ToggleEnabled false and the other stays
                // enabled. Opening with Desc, for example, leaves Asc enabled and Desc disabled
                // and on.
                ascController.ToggleEnabled = false;
            }

            descController.Clicked += () =>
            {
                // Same as the Asc handler with the roles swapped.
                currentOrder = Model.Character.Order.Desc;
                OnClickedOrderButton(descController, ascController);
            };
            descController.Initialize(string.Empty, currentOrder == Model.Character.Order.Desc);
            if (currentOrder == Model.Character.Order.Desc)
            {
                descController.ToggleEnabled = false;
            }

        }

        void OnClickedOrderButton(UIToggleButtonController onController, UIToggleButtonController offController)
        {
                // Turns the other toggle off and re-enables it, and disables the clicked one,
                // keeping the rule set at open.
                offController.Initialize(string.Empty, false);
                offController.ToggleEnabled = true;
                onController.ToggleEnabled = false;
        }

        /// <summary>
        /// キャンセルされた
        /// </summary>
        public void OnCancelled()
        {
            // Cancel leaves currentSortType and currentOrder unreported, and the next Open
            // overwrites them.
            var dialogAnimation = dialogFrame.GetComponent<Animation>();
            dialogAnimation.Play("SlideDown");
            var okSpriteTween = okSprite.GetComponent<TweenScale>();
            var cancelSpriteTween = cancelSprite.GetComponent<TweenScale>();
            okSpriteTween.PlayReverse();
            cancelSpriteTween.PlayReverse();

            // Close runs right after the slide and tweens start, without waiting for them to
            // finish.
            Close();
        }

        /// <summary>
        /// OKボタンを押した
        /// </summary>
        public void OnOK()
        {
            // Raised before closing, carrying the values as they were last clicked.
            SortTypeSelected(currentSortType, currentOrder);

            var okSpriteTween = okSprite.GetComponent<TweenScale>();
            var cancelSpriteTween = cancelSprite.GetComponent<TweenScale>();
            okSpriteTween.PlayReverse();
            cancelSpriteTween.PlayReverse();

            Close();
        }

        /// <summary>
        /// 全ての並べ替えボタンを初期化する
        /// </summary>
        void InitializeAllButtons(Landetix.Model.Character.SortType sortType)
        {
            // Each button starts on only if it matches the type passed to Open.
            InitializeButton(sortTypeDate, SortType.Date, sortType == SortType.Date);
            InitializeButton(sortTypeRarity, SortType.Rarity, sortType == SortType.Rarity);
            InitializeButton(sortTypeLife, SortType.Life, sortType == SortType.Life);
            InitializeButton(sortTypeDefense, SortType.Defense, sortType == SortType.Defense);
            InitializeButton(sortTypeCost, SortType.Cost, sortType == SortType.Cost);
            InitializeButton(sortTypeBelongingTo, SortType.BelongingTo, sortType == SortType.BelongingTo);
            InitializeButton(sortTypeLevel, SortType.Level, sortType == SortType.Level);
            InitializeButton(sortTypeCharacterType, SortType.CharacterType, sortType == SortType.CharacterType);
            InitializeButton(sortTypeAttribute, SortType.Attribute, sortType == SortType.Attribute);
            InitializeButton(sortTypeAttack, SortType.Attack, sortType == SortType.Attack);
            InitializeButton(sortTypeWisdom, SortType.Wisdom, sortType == SortType.Wisdom);
            InitializeButton(sortTypeKana, SortType.Kana, sortType == SortType.Kana);
            InitializeButton(sortTypeLuck, SortType.Luck, sortType == SortType.Luck);

            // おすすめボタン表示対応

            if (recommendedSortType != SortType.Date)
            {
                // Preset 1 is the anchor layout used when the recommend button is shown; preset 0
                // is the layout used without it.
                ascAnchorPresetter.ApplyPreset(1);
                descAnchorPresetter.ApplyPreset(1);
                sortTypeRecommend.SetActive(true);

                // The recommend button shares its sort type with a regular button. If Attack is
                // recommended, for example, selecting either Attack button lights both.
                InitializeButton(sortTypeRecommend, recommendedSortType, sortType == recommendedSortType);
                // These overwrite what InitializeOrderButtons set. When the recommended type is
                // selected, both order toggles are off and disabled; otherwise the current order
                // is on and disabled and the other is off and enabled.
                ascendingOrder.GetComponent<UIToggleButtonController>().Initialize(string.Empty, sortType != recommendedSortType && currentOrder == Landetix.Model.Character.Order.Asc);
                ascendingOrder.GetComponent<UIToggleButtonController>().ToggleEnabled = sortType != recommendedSortType && !(currentOrder == Landetix.Model.Character.Order.Asc);
                descendingOrder.GetComponent<UIToggleButtonController>().Initialize(string.Empty, sortType != recommendedSortType && currentOrder == Landetix.Model.Character.Order.Desc);
                descendingOrder.GetComponent<UIToggleButtonController>().ToggleEnabled = sortType != recommendedSortType && !(currentOrder == Landetix.Model.Character.Order.Desc);
            }
            else
            {
                ascAnchorPresetter.ApplyPreset(0);
                descAnchorPresetter.ApplyPreset(0);
            }
        }

        /// <summary>
        /// 指定した並べ替えボタンを初期化する
        /// </summary>
        void InitializeButton(GameObject button, SortType sortType, bool isOn)
        {
            var buttonController = button.GetComponent<UIToggleAdditiveButtonController>();
            // Selecting a sort type only updates the working state and redraws every button;
            // nothing is reported until OK.
            buttonController.Clicked += () =>
            {
                currentSortType = sortType;
                UpdateAllButtons(currentSortType);
            };
            UpdateButton(button, sortType, isOn);
        }

        /// <summary>
        /// 全ての並べ替えボタンの表示を更新する
        /// </summary>
        void UpdateAllButtons(SortType sortType)
        {
            // Redraws every sort button so that only the buttons for the selected type are on.
            UpdateButton(sortTypeDate, SortType.Date, sortType == SortType.Date);
            UpdateButton(sortTypeRarity, SortType.Rarity, sortType == SortType.Rarity);
            UpdateButton(sortTypeLife, SortType.Life, sortType == SortType.Life);
            UpdateButton(sortTypeDefense, SortType.Defense, sortType == SortType.Defense);
            UpdateButton(sortTypeCost, SortType.Cost, sortType == SortType.Cost);
            UpdateButton(sortTypeBelongingTo, SortType.BelongingTo, sortType == SortType.BelongingTo);
            UpdateButton(sortTypeLevel, SortType.Level, sortType == SortType.Level);
            UpdateButton(sortTypeCharacterType, SortType.CharacterType, sortType == SortType.CharacterType);
            UpdateButton(sortTypeAttribute, SortType.Attribute, sortType == SortType.Attribute);
            UpdateButton(sortTypeAttack, SortType.Attack, sortType == SortType.Attack);
            UpdateButton(sortTypeWisdom, SortType.Wisdom, sortType == SortType.Wisdom);
            UpdateButton(sortTypeKana, SortType.Kana, sortType == SortType.Kana);
            UpdateButton(sortTypeLuck, SortType.Luck, sortType == SortType.Luck);

            // おすすめボタン表示対応

            if (recommendedSortType != SortType.Date)
            {
                // Repeats the order-toggle rule from InitializeAllButtons each time a sort type is
                // picked. Moving from the recommended type to another type therefore re-enables
                // the order toggles, with the toggle for currentOrder on.
                UpdateButton(sortTypeRecommend, recommendedSortType, sortType == recommendedSortType);
                ascendingOrder.GetComponent<UIToggleButtonController>().Initialize(string.Empty, sortType != recommendedSortType && currentOrder == Landetix.Model.Character.Order.Asc);
                ascendingOrder.GetComponent<UIToggleButtonController>().ToggleEnabled = sortType != recommendedSortType && !(currentOrder == Landetix.Model.Character.Order.Asc);
                descendingOrder.GetComponent<UIToggleButtonController>().Initialize(string.Empty, sortType != recommendedSortType && currentOrder == Landetix.Model.Character.Order.Desc);
                descendingOrder.GetComponent<UIToggleButtonController>().ToggleEnabled = sortType != recommendedSortType && !(currentOrder == Landetix.Model.Character.Order.Desc);
            }
        }

        /// <summary>
        /// 指定したボタンの表示を更新する
        /// </summary>
        void UpdateButton(GameObject button, SortType sortType, bool isOn)
        {
            var buttonController = button.GetComponent<UIToggleAdditiveButtonController>();
            buttonController.Initialize(isOn);
        }

        #region helper

        private string GetMessage()
        {
            return TeldaRel.Localize.Text.Get("deck.organize.ui.sort_type_dialog.message");
        }

        private string GetSortTypeLabel(SortType sortType)
        {
            // Builds the localization key from the enum's byte value, the same way as the
            // four-type dialog.
            return TeldaRel.Localize.Text.Get(string.Format("deck.organize.ui.sort_type.{0}", (byte)sortType));
        }

        #endregion
    }
}
