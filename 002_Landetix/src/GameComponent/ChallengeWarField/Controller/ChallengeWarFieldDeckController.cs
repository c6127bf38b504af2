/*
 * Builds the single deck unit shown in the challenge war scene and opens a character detail dialog
 * when a character is long-tapped. Initialize takes the unit with the challenge war unit id from
 * the user deck, instantiates the unit prefab horizontally centred under this object, and starts
 * the unit's initializer coroutine. UpdateDeckCharacter and GetCharacterBoostModel both work
 * through the created UnitController, so they depend on Initialize having run.
 */
#region using

using Landetix.GameComponent.CharacterDetail;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Deck.Controller;
using Landetix.GameComponent.Hud;
using Landetix.Library.Resource;
using Landetix.Model.Animation;
using Landetix.Model.Character;
using Landetix.Model.Deck;
using Landetix.Model.DeckUnit;
using System.Collections.Generic;
using UnityEngine;

#endregion

namespace Landetix.GameComponent.ChallengeWarField.Controller
{
    /// <summary>
    /// ユニットの表示を制御するクラス
    /// </summary>
    public class ChallengeWarFieldDeckController : GameBehaviour
    {
        #region Serialize Field

        [SerializeField]
        private GameObject deckUnitPrefab;    //!< ユニットの表示プレハブ

        [SerializeField]
        private UIPanel dialogPanel;        //!< キャラクタ詳細画面などのダイアログの親クラス

        [SerializeField]
        private GameObject characterDetailPrefab;  //!< キャラクタ詳細画像

        #endregion

        #region Private Field

        private UnitController unitController;   //!< ユニットの表示プレハブのコントローラー

        private UserDeckModel userDeckModel;     //!< ユーザデッキモデル

        #endregion

        #region Public Property
        /// <summary>
        /// ユニットコントローラー
        /// </summary>
        public UnitController UnitController { get { return this.unitController; } }

        /// <summary>
        /// ユーザデッキモデル
        /// </summary>
        public UserDeckModel UserDeckModel { get { return this.userDeckModel; } }

        #endregion

        #region Public Method

        /// <summary>
        /// 初期化を行います。
        /// </summary>
        /// <param name="resourceCache">リソースキャッシュ。</param>
        /// <param name="userDeckModel">ユーザーデッキモデル。</param>
        /// <param name="maxCost">コスト上限。</param>
        /// <param name="timeLine">バフ再生に使用するタイムライン</param>
        /// <param name="rarityCost">レアリティコスト</param>
        public void Initialize(IResourceCache resourceCache, UserDeckModel userDeckModel, uint maxCost, TimeLine timeLine, uint? rarityCost)
        {
            this.userDeckModel = userDeckModel;

            // ユニットを初期化します。
            IDeckUnit<IOrganizedUserCharacter, IUserCharacter> unitModel = this.userDeckModel.GetDeckUnit(DeckConst.ChallengeWarFieldUnitId);
            // Shifts the unit left by half the prefab width so it is centred on this object. A
            // width of 400 gives x = -200; integer division truncates an odd width, so 401 also
            // gives -200.
            const int Centering = 2;

            int margineX = this.deckUnitPrefab.GetComponent<UIWidget>().width;

            const int MarginY = 0;
            int initX = -1 * margineX / Centering;
            int initY = MarginY;

            var newUnitGO = NGUITools.AddChild(this.gameObject, this.deckUnitPrefab);
            var position = Vector3.zero;
            position.x = initX;
            position.y = initY;

            newUnitGO.transform.localPosition = position;

            this.unitController = newUnitGO.GetComponent<UnitController>();
            // The long-tap handler is subscribed before the initializer starts, so taps are
            // handled as soon as the unit can receive them.
            this.unitController.CharacterLongTapped += this.ShowCharacterDetail;
            // The coroutine runs on this component, and the unit fills in over later frames, so
            // its state may still be incomplete when Initialize returns.
            this.StartCoroutine(this.unitController.GetInitializer(resourceCache, unitModel, maxCost, timeLine, null, rarityCost));
        }

        public void UpdateDeckCharacter()
        {
            // Does nothing if called before Initialize has created the unit.
            if (this.unitController != null)
            {
                this.unitController.UpdateUserCharacter();
                this.unitController.UpdateCostLabel();
            }
        }

        public List<Landetix.Model.Character.IUserCharacter> GetCharacterBoostModel()
        {
            var characters = new List<Landetix.Model.Character.IUserCharacter>();
            // Empty slots with a null character are skipped, so the list can be shorter than the
            // number of slots. Unlike UpdateDeckCharacter, this loop needs unitController to
            // exist.
            foreach (var character in this.unitController.DeckUnitModel.Characters)
            {
                if (character != null)
                    characters.Add(character.UserCharacter);
            }
            return characters;
        }

        /// <summary>
        /// キャラクター詳細表示。
        /// </summary>
        /// <param name="unitController">ユニットコントローラ。</param>
        /// <param name="characterController">キャラクターコントローラ。</param>
        private void ShowCharacterDetail(UnitController unitController, UserDeckCharacterController characterController)
        {
            var model = characterController.ViewModel.UserCharacterModel;
            // A slot without a character model opens nothing and leaves the HUD unchanged.
            if (model == null)
                return;

            HudManager.HideFooter();
            HudManager.HideHeader();

            // 決定SEを再生
            TeldaRel.Singleton<DeALAudio>.Instance.Play("CommonUISE", "Okay");

            // The detail is created under the dialog panel rather than under this object, so it is
            // drawn with the dialogs.
            var characterDetailGO = NGUITools.AddChild(this.dialogPanel.gameObject, this.characterDetailPrefab);

            var controller = characterDetailGO.GetComponent<CharacterDetailController>();

            controller.Initialize(model, 0);
            // Set one depth above the dialog panel so the detail is drawn over it.
            controller.SetPanelDepth(this.dialogPanel.depth + 1);
            // When the detail closes, the header and footer are shown again in confirmation mode,
            // matching CloseOverlaidDialog in the gatekeeper.
            controller.Closing += () =>
            {
                HudManager.ShowFooter(HudMode.ChallengeWarFieldConfirmation);
                HudManager.ShowHeader(HudMode.ChallengeWarFieldConfirmation);
            };
        }

        #endregion
    }
}
