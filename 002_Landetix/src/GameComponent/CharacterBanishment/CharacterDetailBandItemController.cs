/*
 * Controls one band in the character exchange dialog. The first time it is needed, it creates a
 * character status view from a prefab under an offset object and keeps that one instance.
 * GetInitializer steps through the status view's own initializer, then builds the status view
 * model from the user character, shows it with the long-tap icon off and sets the index sprite.
 * Clicks on the remove button are raised again through the RemoveThisButtonClicked event.
 */
using System;
using System.Collections;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.Common.UI;
using Landetix.Library.Resource;
using Landetix.Model.Animation;
using Landetix.Model.Character;
using UnityEngine;

namespace Landetix.GameComponent.CharacterBanishment
{
    /// <summary>
    /// キャラを交換ダイアログで
    /// 1帯分のアイテムコントローラー
    /// </summary>
    public class CharacterDetailBandItemController : GameBehaviour
    {
        /// <summary>キャラクターのステータスのプレハブ</summary>
        [SerializeField]
        private GameObject characterStatusPrefab;

        /// <summary>キャラクターのステータスのオフセット</summary>
        [SerializeField]
        private GameObject characterStatusOffset;

        /// <summary>選択番号を示すスプライト</summary>
        [SerializeField]
        private UISprite selectedIndexLabel;

        /// <summary>キャラクターのステータスのコントローラ</summary>
        private CharacterStatusController characterStatus;

        /// <summary>ユーザーのキャラクターのステータス表の値のモデル</summary>
        private UserCharacterStatusViewModel userCharacterStatusViewModel;

        /// <summary>
        /// 配置解除ボタンのクリックイベント
        /// </summary>
        public event Action RemoveThisButtonClicked = delegate
        {
        };

        /// <summary>
        /// ユーザーのキャラクター
        /// </summary>
        public UserCharacterModel UserCharacter
        {
            get;
            private set;
        }

        /// <summary>初期化</summary>
        private void Awake()
        {
            // Creates the status child as soon as the component wakes. The lazy getter makes sure
            // only one is ever added.
            this.characterStatus = this.GetCharacterStatusController();
        }

        /// <summary>
        /// 初期化処理を行うIEnumeratorの取得
        /// </summary>
        /// <param name="resourceCache">リソースのキャッシュ</param>
        /// <param name="userCharacter">ユーザーのキャラクター</param>
        /// <param name="selectedIndex">選択の数値</param>
        /// <param name="traitDisplayState">ステータス表示モード</param>
        /// <param name="onChangeTraitDisplayStateAction">ステータス表示モードが変更されたときの処理</param>
        /// <param name="timeLine">タイムライン</param>
        /// <param name="markSpriteTimer">マークスプライトの切り替えタイミング方法</param>
        /// <returns>初期化処理のIEnumerator</returns>
        public IEnumerator GetInitializer(IResourceCache resourceCache, UserCharacterModel userCharacter,int selectedIndex,TraitDisplayState traitDisplayState,Action<TraitDisplayState> onChangeTraitDisplayStateAction , TimeLine timeLine = null, Func<SwitchingTimingInfo> markSpriteTimer = null)
        {
            // Also covers a GetInitializer call made before Awake. The getter returns the existing
            // instance if there is one.
            this.characterStatus = this.GetCharacterStatusController();
            this.UserCharacter = userCharacter;

            // The status view is set up with the Yellow view type and the given trait mode and
            // change action.
            IEnumerator characterStatusInitializer = this.characterStatus.GetInitializer(
                CharacterStatusViewType.Yellow,
                traitDisplayState,
                onChangeTraitDisplayStateAction);
            
            // Yields once for each step of the inner initializer. A caller that drains with an
            // empty MoveNext loop runs all of it at once.
            while (characterStatusInitializer.MoveNext())
            {
                yield return null;
            }

            // The view model is built only after the status view has initialized, and then
            // UpdateCharacterStatus shows it.
            this.userCharacterStatusViewModel = new UserCharacterStatusViewBuilder().BuildByUserCharacter(this.UserCharacter, BaseCharacterCharacterTypeViewType.Simple);
            this.characterStatus.CharacterStatusViewModel = this.userCharacterStatusViewModel;
            this.characterStatus.UpdateCharacterStatus();
            // The long-tap icon is turned off for this band's status view.
            this.characterStatus.IsLongTapIconEnabled = false;

            this.SetSelectedIndex(selectedIndex);
        }

        /// <summary>キャラクターのステータスのコントローラを取得する</summary>
        /// <returns>キャラクターのステータスのコントローラ</returns>
        private CharacterStatusController GetCharacterStatusController()
        {
            // The null check uses Unity's overloaded equality, so a destroyed controller also
            // counts as missing and a new child is created.
            if (this.characterStatus == null)
            {
                // AddChild instantiates the prefab as a child of the offset object. The prefab
                // must carry a CharacterStatusController.
                GameObject characterStatusGameObject = NGUITools.AddChild(this.characterStatusOffset, this.characterStatusPrefab);
                this.characterStatus = characterStatusGameObject.GetComponent<CharacterStatusController>();
            }

            return this.characterStatus;
        }

        /// <summary>
        /// 選択の数値を設定する
        /// </summary>
        /// <param name="num">数値</param>
        private void SetSelectedIndex(int num)
        {
            // The number picks the sprite by name. For example, index 3 selects the sprite named
            // "3", so the atlas needs one sprite for each possible index.
            this.selectedIndexLabel.spriteName = num.ToString();
        }

        /// <summary>
        /// 配置解除ボタンをクリックしたときの処理
        /// </summary>
        public void OnRemoveThisButtonClicked()
        {
            // The event starts with an empty delegate, so raising it with no subscribers does not
            // throw.
            this.RemoveThisButtonClicked();
        }
    }
}
