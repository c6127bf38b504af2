/*
 * Grid content for one character detail band. It holds the character, its position in the list and
 * the callbacks given by the owner. When the grid binds a GameObject, Initialize reads the current
 * trait display mode, runs the band controller's initializer to completion and subscribes to its
 * remove button. BeforeDetach undoes that subscription. A remove click is passed to the owner's
 * callback with the stored character. The mode-change action is passed through to the band
 * controller.
 */
using System;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.Common.UI;
using Landetix.Library.Resource;
using Landetix.Model.Character;

namespace Landetix.GameComponent.CharacterBanishment
{
    /// <summary>
    /// キャラ入れ替えダイアログの下にあるキャラ詳細帯のGridのContent
    /// </summary>
    public class CharacterDetailBandGridContent : IScrollableGridContent
    {
        /// <summary>リソースキャッシュ</summary>
        private IResourceCache resourceCache;

        /// <summary>1帯分のアイテムコントローラー</summary>
        private CharacterDetailBandItemController characterDetailBandItemController;

        /// <summary>マークスプライトの切り替えタイミングの取得関数</summary>
        private Func<SwitchingTimingInfo> markSpriteTimer;

        /// <summary>キャラクターデータ</summary>
        private UserCharacterModel userCharacter;

        /// <summary>リストビュー上では左から数えて何番目に配置されているか</summary>
        private int selectedIndex;

        /// <summary>配置解除ボタンをクリックしたときの処理</summary>
        private Action<UserCharacterModel> removeButtonClickedCallback;

        /// <summary>ステータス表示モードを取得</summary>
        private Func<TraitDisplayState> getCurrentTraitDisplayState;

        /// <summary>ステータス表示モードが変更されたときの処理</summary>
        private Action<TraitDisplayState> onChangeTraitDisplayStateAction;

        /// <summary>コンストラクタ</summary>
        /// <param name="resourceCache">リソースのキャッシュ</param>
        /// <param name="userCharacter">キャラクターデータ</param>
        /// <param name="selectedIndex">リストビュー上では左から数えて何番目に配置されているか</param>
        /// <param name="removeButtonClickedCallback">配置解除ボタンをクリックしたときのコールバック</param>
        /// <param name="markSpriteTimer">マークスプライト切り替えするタイミング方法</param>
        /// <param name="getCurrentTraitDisplayState">ステータス表示モードを取得</param>
        /// <param name="onChangeTraitDisplayStateAction">ステータス表示モードを変更したときの処理</param>
        public CharacterDetailBandGridContent(
            IResourceCache resourceCache,
            UserCharacterModel userCharacter,
            int selectedIndex,
            Action<UserCharacterModel> removeButtonClickedCallback,
            Func<SwitchingTimingInfo> markSpriteTimer,
            Func<TraitDisplayState> getCurrentTraitDisplayState,
            Action<TraitDisplayState> onChangeTraitDisplayStateAction)
        {
            this.resourceCache = resourceCache;
            this.userCharacter = userCharacter;
            this.selectedIndex = selectedIndex;
            this.removeButtonClickedCallback = removeButtonClickedCallback;
            this.markSpriteTimer = markSpriteTimer;
            this.getCurrentTraitDisplayState = getCurrentTraitDisplayState;
            this.onChangeTraitDisplayStateAction = onChangeTraitDisplayStateAction;
        }

        /// <summary>決まったコンテンツがあるかどうか</summary>
        public bool HasOriginalContent
        {
            get
            {
                // Reports that this content has no original of its own; OriginalContent returns
                // null to match.
                return false;
            }
        }

        /// <summary>コンテンツで使われるオリジナル</summary>
        public UnityEngine.GameObject OriginalContent
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// コンテンツの初期化
        /// </summary>
        /// <param name="gameObject">初期化するゲームオブジェクト</param>
        public void Initialize(UnityEngine.GameObject gameObject)
        {
            this.characterDetailBandItemController = gameObject.GetComponent<CharacterDetailBandItemController>();
            // The mode is read at every bind, not at construction, so a cell bound later shows the
            // mode that is current at that time.
            TraitDisplayState traitDisplayState = this.getCurrentTraitDisplayState();
            // Null is passed for the timeline argument. The mark sprite timer from the constructor
            // is passed on.
            var iter = this.characterDetailBandItemController.GetInitializer(
                this.resourceCache,
                this.userCharacter,
                this.selectedIndex,
                traitDisplayState,
                this.onChangeTraitDisplayStateAction,
                null,
                this.markSpriteTimer);

            // The empty loop drains the initializer, so the band is fully set up before this
            // method returns.
            while (iter.MoveNext())
            {
            }

            // Subscribed after initialization and removed in BeforeDetach. Initialize and
            // BeforeDetach must be called in pairs, or clicks reach the callback more than once.
            this.characterDetailBandItemController.RemoveThisButtonClicked += this.OnRemoveThisButtonClicked;
        }

        /// <summary>
        /// 配下のゲームオブジェクトを外す直前処理
        /// </summary>
        /// <param name="gameObject">処理対象のゲームオブジェクト</param>
        public void BeforeDetach(UnityEngine.GameObject gameObject)
        {
            // Assumes Initialize ran first; otherwise the controller is null and this line throws.
            this.characterDetailBandItemController.RemoveThisButtonClicked -= this.OnRemoveThisButtonClicked;
            this.characterDetailBandItemController = null;
        }

        /// <summary>
        /// 配置解除ボタンをクリックしたときの処理
        /// </summary>
        public void OnRemoveThisButtonClicked()
        {
            // The callback is not null-checked, so the owner must always supply one.
            this.removeButtonClickedCallback(this.userCharacter);
        }
    }
}
