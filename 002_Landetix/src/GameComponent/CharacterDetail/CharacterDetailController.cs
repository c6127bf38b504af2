/*
 * Drives a character detail screen. Each Initialize overload passes one kind of character source
 * to the parameter, rarity and panel sub-controllers and then opens the screen. Opening plays a
 * fade-in, holds a touch guard and pushes itself onto the back-key history. The screen toggles
 * between detail and retsuden panels. Closing pops that history, plays a fade-out, waits for it in
 * a coroutine, raises Closing and may destroy the object. bCancelable and bClosing gate Back and
 * OnClose, so a close starts only once and only after an open path has allowed it.
 */
using System;
using System.Collections;
using TeldaRel.Scene;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;
using Landetix.Model.CharacterDetail;
using Landetix.Model.Friend;
using UnityEngine;
using System.Collections.Generic;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using TeldaRel.Transaction;

namespace Landetix.GameComponent.CharacterDetail
{
    public class CharacterDetailController : GameBehaviour, IBackKeyAcceptable
    {
        #region Special

        /// <summary>
        /// Each value is a distinct single bit, so values can be ORed into one mask. For example,
        /// TRAIT_MULTIPLE | PARAM_MAX gives 6.
        /// </summary>
        public enum ShowType
        {


            ERASE_BACK = (0x01 << 0),

            TRAIT_MULTIPLE = (0x01 << 1),

            PARAM_MAX = (0x01 << 2),

            EVOLUTION_BUTTON = (0x01 << 3),

            INHERITANCE_EFFECT = (0x01 << 5),

            EVOLUTION_SWITCH_BUTTON = (0x01 << 6),
            EVOLUTION_SWITCH_EVOLUTED = (0x01 << 7),

            PROTECTION_BUTTON = (0x01 << 4),
        }

        #endregion Special

        #region Members

        #region private value

        /// <summary>
        /// Every Guard and Unguard call in this class uses this same key, so the close path
        /// releases the guard that the open path took.
        /// </summary>
        private const string TouchGuardKey = "CharacterDetail.OnClose";

        [SerializeField]
        private UITexture backgroundTexture;

        [SerializeField]
        private CharacterParametersController charaParamsCtrl;

        [SerializeField]
        private PanelSwitchController detailPanel;

        [SerializeField]
        private PanelSwitchController retsudenPanel;

        [SerializeField]
        private CharacterDetailButtonsController buttonsCtrl;

        [SerializeField]
        private CharacterRarityController rarityCtrl;

        [SerializeField]
        private GameObject evolutionPanelPrefab;

        [SerializeField]
        private GameObject containerObject;

        [SerializeField]
        private UIPanel mainPanel;

        [SerializeField]
        private GameObject closeButton;

        [SerializeField]
        private PanelGachaLayoutController paneGachaCtrl;

        [SerializeField]
        private UIWidget topAnchor;

        [SerializeField]
        private UIWidget bottomAnchor;

        [SerializeField]
        private UIWidget detailAnchor;

        [SerializeField]
        private UIWidget retsudenAnchor;

        [SerializeField]
        private UITexture underMaskTexture;

        [SerializeField]
        private UITexture upperMaskTexture;

        [SerializeField]
        private InheritanceEffectController inheritanceEffectController;

        [SerializeField]
        private EvolutionSwitchController evolutionSwitchController;

        [SerializeField]
        private GameObject untransmittableSprite;

        [SerializeField]
        private UIAnchorPresetter uiAnchorPresetterForUntransmittable;

        [SerializeField]
        private CharacterTypeEffectController characterTypeEffectController;

        private Animation anim = null;

        /// <summary>
        /// Back closes only while this is true. OnClose pops the history entry only when it is
        /// true, which pairs the pop with the push made by OnOpen and the effect openers.
        /// </summary>
        private bool bCancelable;
        /// <summary>
        /// Once true, further Back and OnClose calls do nothing. Only the open and
        /// effect-initialize paths reset it.
        /// </summary>
        private bool bClosing = false;
        private bool bUnloadTexture;

        /// <summary>
        /// Set only by the user-owned, special-feature and character-type-effect paths.
        /// ShowEvolutionPanel does nothing while it is null.
        /// </summary>
        private IUserCharacter userCharacterModel;

        [SerializeField]
        private bool initializeAlpha = true;

        [SerializeField]
        private bool destroyOnClose = true;

        /// <summary>
        /// True while the detail panel is the visible one. OnSwitch reads it to decide which way to
        /// switch.
        /// </summary>
        private bool bDetail = true;

        #endregion private value

        #region property

        public bool DestroyOnClose
        {
            get { return destroyOnClose; }
            set { destroyOnClose = value; }
        }

        public bool IsUnloadTexture
        {
            get { return bUnloadTexture; }   
            set { bUnloadTexture = value; }
        }

        #endregion property

        #region Event handler

        /// <summary>
        /// The empty delegates let these events be invoked without a null check.
        /// </summary>
        public event Action JumpScene = delegate {};
        public event Action Closing = delegate {};

        public event Action callBackRetsuden = delegate { };

        public event Action callBackSwitchLayout = delegate { };

        public event Action callBackOnOpened = delegate { };

        #endregion Event handler

        #endregion Members

        #region Monobehaviour method

        #region Awake

        void Awake()
        {
            // Zeroing alpha here hides the screen from its first frame. The two effect openers set
            // it back to 1 themselves.
            if (initializeAlpha)
            {
                AnimatedAlpha animatedAlpha = GetComponent<AnimatedAlpha>();
                if (animatedAlpha != null)
                {
                    animatedAlpha.alpha = 0;
                }
            }
        }

        #endregion Awake

        // Use this for initialization
        void Start()
        {
            UIPanel panel = GetComponent<UIPanel>();
            panel.UpdateAnchors();

            // The same cut-scene mask texture is assigned to whichever of the two mask widgets
            // exist.
            this.backgroundTexture.mainTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>("Textures/CharacterDetail/BG/bg.png");

            Texture cutSceneMaskTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>("Textures/CutScene/cutscene_base_mask.png");

            if (underMaskTexture != null)
            {
                underMaskTexture.mainTexture = cutSceneMaskTexture;
            }
            if (upperMaskTexture != null)
            {
                upperMaskTexture.mainTexture = cutSceneMaskTexture;
            }
        }

        #endregion Monobehaviour method

        #region Public method

        /// <summary>
        /// マスターから直接作成した場合の初期化
        /// </summary>
        /// <param name="Item">Item.</param>
        /// <param name="nFlag">N flag.</param>
        public void Initialize(CharacterModel Item, uint nFlag = 0) {
            // Only this master-data overload also initializes the evolution switch.
            charaParamsCtrl.Initialize(Item, nFlag);
            evolutionSwitchController.Initialize(Item, nFlag);
            rarityCtrl.Initialize(Item);
            InitializeControllers(Item);
            paneGachaCtrl.Initialize(nFlag);
            OnOpen();
        }

        /// <summary>
        /// ユーザーが所持したものを利用した場合
        /// </summary>
        /// <param name="Item">Item.</param>
        /// <param name="nFlag">N flag.</param>
        public void Initialize(IUserCharacter Item, uint nFlag = 0)
        {
            // Keeping the model is what lets ShowEvolutionPanel open later.
            userCharacterModel = Item;
            charaParamsCtrl.Initialize(Item, nFlag);
            rarityCtrl.Initialize(Item.CharacterModel);
            InitializeControllers(Item.CharacterModel);
            paneGachaCtrl.Initialize(nFlag);
            // Opening the detail clears the character's new mark.
            Item.IsNew = false;

            // NEWの解除をDBに反映する
            HeapManager.UpdateDirtyDao();

            OnOpen();
        }

        /// <summary>
        /// 守神の場合
        /// </summary>
        /// <param name="Item">Item.</param>
        /// <param name="nFlag">N flag.</param>
        public void Initialize(FriendCharacterModel Item, uint nFlag = 0) {
            charaParamsCtrl.Initialize(Item, nFlag);
            rarityCtrl.Initialize(Item.CharacterModel);
            InitializeControllers(Item.CharacterModel);
            paneGachaCtrl.Initialize(nFlag);
            OnOpen();
        }

        /// <summary>
        /// 詳細情報から開いた場合
        /// </summary>
        /// <param name="Item">Item.</param>
        /// <param name="nFlag">N flag.</param>
        public void Initialize(ICharacterDetailModel Item, uint nFlag = 0) {
            charaParamsCtrl.Initialize(Item,nFlag);
            rarityCtrl.Initialize(Item.CharacterModel);
            InitializeControllers(Item.CharacterModel);
            paneGachaCtrl.Initialize(nFlag);
            OnOpen();
        }

        /// <summary>
        /// 金将軍,姫の場合
        /// </summary>
        /// <param name="specialFeatureUserCharacterModel">Special feature user character.</param>
        /// <param name="nFlag">N flag.</param>
        public void Initialize(ISpecialFeatureUserCharacter specialFeatureUserCharacterModel, uint nFlag = 0) {
            // The special-feature model is stored as the user character, so the evolution panel
            // can use it too.
            userCharacterModel = specialFeatureUserCharacterModel;
            charaParamsCtrl.Initialize(specialFeatureUserCharacterModel, nFlag);
            rarityCtrl.Initialize(userCharacterModel.CharacterModel);
            InitializeControllers(userCharacterModel.CharacterModel);
            paneGachaCtrl.Initialize(nFlag);
            userCharacterModel.IsNew = false;

            // NEWの解除をDBに反映する
            HeapManager.UpdateDirtyDao();

            OnOpen();
        }

        /// <summary>
        /// ガチャ結果の表示
        /// [Info] 1 体の時は、HomeSceneとマルチの時で 2 種類に分かれる
        /// </summary>
        /// <param name="Item">Item.</param>
        /// <param name="nScene">N scene.</param>
        public void InitializeForGacha(CharacterModel Item, int nScene = 0)
        {

            // 背景テクスチャの非表示化
            this.backgroundTexture.enabled = false;

            // Gacha results pass no show flags to the sub-controllers.
            charaParamsCtrl.Initialize(Item, 0);
            rarityCtrl.Initialize(Item);
            InitializeControllers(Item);
            paneGachaCtrl.Initialize(0);

            if (containerObject != null)
            {
                // Disabling the collider stops the container from catching touches during the
                // gacha presentation.
                BoxCollider boxCollider = containerObject.GetComponent<BoxCollider>();
                boxCollider.enabled = false;
            }

            // HomeSceneからは決定以外は全ハイド
            if (nScene == 0)
            {
                paneGachaCtrl.LayoutToSingle();
                buttonsCtrl.gameObject.SetActive(true);
                closeButton.gameObject.SetActive(false);

                // When nScene is 0, the buttons stay visible and the close button is hidden. When
                // nScene is 1, the buttons are hidden and the close button is left unchanged.
                OnOpenForGachaA();
                
            }
            else if (nScene == 1)
            {
                paneGachaCtrl.LayoutToSingle();
                buttonsCtrl.gameObject.SetActive(false);
                OnOpenForGachaA();
            }
            else
            {
                // Any nScene other than 0 or 1, such as 2 or -1, uses the multiple-result layout.
                paneGachaCtrl.LayoutToMultiple();
                buttonsCtrl.gameObject.SetActive(false);
                OnOpenForGachaB();
            }
        }

        /// <summary>
        /// 継承アニメーション演出の表示
        /// </summary>
        /// <param name="userCharacterModel">User character model.</param>
        /// <param name="slot">Slot.</param>
        /// <param name="oldTrait">Old trait.</param>
        public void InitializeInheritanceEffect(UserCharacterModel userCharacterModel, IInheritedTraitSlot slot, ITrait oldTrait)
        {
            // The reset lets a screen that was closed before close again after this effect.
            bClosing = false;
            charaParamsCtrl.InitializeInheritanceEffect(userCharacterModel, slot, oldTrait);
            rarityCtrl.Initialize(userCharacterModel.CharacterModel);
            InitializeControllers(userCharacterModel.CharacterModel);
            paneGachaCtrl.Initialize(0);
            // The switch to the detail panel is made without a fade so the effect starts on that
            // view.
            OnDetailImmediately();
            inheritanceEffectController.Initialize(userCharacterModel.InheritedTraitSlots, slot, oldTrait);
        }

        /// <summary>
        /// 生産効果UP演出の表示
        /// </summary>
        /// <param name="userCharacterModel"></param>
        /// <param name="beforeViewModel"></param>
        /// <param name="afterViewModel"></param>
        /// <param name="animationDelay"></param>
        public void InitializeCharacterTypeEffect(UserCharacterModel userCharacterModel, ICharacterTypeViewModel beforeViewModel, ICharacterTypeViewModel afterViewModel, float animationDelay)
        {
            bClosing = false;
            this.userCharacterModel = userCharacterModel;
            charaParamsCtrl.Initialize(userCharacterModel, 0);
            rarityCtrl.Initialize(userCharacterModel.CharacterModel);
            InitializeControllers(userCharacterModel.CharacterModel);
            paneGachaCtrl.Initialize(0);
            OnDetailImmediately();
            characterTypeEffectController.Initialize(beforeViewModel, afterViewModel, animationDelay);
        }

        public void ResetAnchor(Transform transform) {
            topAnchor.SetAnchor(transform);
            bottomAnchor.SetAnchor(transform);
            detailAnchor.SetAnchor(transform);
            retsudenAnchor.SetAnchor(transform);
        }

        /// <summary>
        /// 閉じる処理（内部で戻るが押されたときに呼ばれる）
        /// </summary>
        public void Back()
        {
            // Back is ignored until the opening callback or an effect opener has set bCancelable,
            // and while a close is already running.
            if (this.bCancelable && !bClosing)
            {
                OnClose();
            }
        }

        /// <summary>
        /// ガチャ演出中はSS上げるボタン、それ以外は000に戻すボタン
        /// </summary>
        public void SwitchLayout()
        {
            paneGachaCtrl.SwitchLayout(callBackSwitchLayout);
        }

        #endregion Public method

        #region Private method

        /// <summary>
        /// Every initialize path calls this: it resets both panels and sets the untransmittable
        /// message.
        /// </summary>
        private void InitializeControllers(CharacterModel characterModel)
        {
            detailPanel.Initialize();
            retsudenPanel.Initialize();
            InitializeUntransmittableMessage(characterModel);
        }

        /// <summary>
        ///     オープンアニメーションを再生する.
        /// </summary>
        public void OnOpen()
        {
            // The reset lets a screen that was kept after a close, with destroyOnClose false, be
            // opened and closed again.
            bClosing = false;
            this.containerObject.GetComponent<UIWidget>().alpha = 1.0f;

            anim = this.GetComponent<Animation>();
            if (anim != null)
            {
                string animName = "CharacterDetailFadein";
                anim.Play(animName);
            }

            // Touches stay blocked until the detail fade-in callback releases the guard.
            TouchGuardManager.Guard(TouchGuardKey);
            // Registering with the history is what routes the back key to Back on this screen.
            HistoryManager.PushBackableElem(this);

            detailPanel.OnFadein(() => {
                callBackOnOpened();
                // The screen becomes cancelable only once the fade-in finishes, so Back during the
                // fade is ignored.
                bCancelable = true;
                TouchGuardManager.Unguard(TouchGuardKey);
            });
        }

        /// <summary>
        /// ガチャの体験をOPEN （1体）
        /// </summary>
        private void OnOpenForGachaA()
        {
            this.containerObject.GetComponent<UIWidget>().alpha = 1.0f;

            anim = this.GetComponent<Animation>();
            if (anim != null)
            {
                string animName = "CharacterDetailFadein";
                anim.Play(animName);
            }

            TouchGuardManager.Guard(TouchGuardKey);
            // Gacha screens push no history and stay non-cancelable, so Back never closes them and
            // OnClose pops nothing.
            bCancelable = false;

            detailPanel.ShowGachaA(() => {
                callBackOnOpened();
                TouchGuardManager.Unguard(TouchGuardKey);
            });
        }

        /// <summary>
        /// ガチャの体験をOPEN （マルチ）
        /// </summary>
        private void OnOpenForGachaB()
        {
            this.containerObject.GetComponent<UIWidget>().alpha = 1.0f;

            anim = this.GetComponent<Animation>();
            if (anim != null)
            {
                string animName = "CharacterDetailFadein";
                anim.Play(animName);
            }

            TouchGuardManager.Guard(TouchGuardKey);
            bCancelable = false;

            detailPanel.ShowGachaB(() => {
                callBackOnOpened();
                TouchGuardManager.Unguard(TouchGuardKey);
            });
        }

        public void OnOpenInheritanceEffect()
        {
            // This requires an AnimatedAlpha component. The screen becomes cancelable at once,
            // with no touch guard and no fade-in.
            GetComponent<AnimatedAlpha>().alpha = 1;
            this.containerObject.GetComponent<UIWidget>().alpha = 1.0f;
            bCancelable = true;
            HistoryManager.PushBackableElem(this);
            inheritanceEffectController.StartAnimation();
        }

        public void OnOpenCharacterTypeEffect()
        {
            GetComponent<AnimatedAlpha>().alpha = 1;
            this.containerObject.GetComponent<UIWidget>().alpha = 1.0f;
            bCancelable = true;
            HistoryManager.PushBackableElem(this);
            characterTypeEffectController.StartAnimation();
        }

        public void OnClose()
        {
            if (!bClosing)
            {
                bClosing = true;

                // The guard is held until the close coroutine finishes.
                TouchGuardManager.Guard(TouchGuardKey);

                // The pop happens only when bCancelable is true, because only then was a history
                // entry pushed and not yet popped.
                if (bCancelable)
                {
                    HistoryManager.PopBackableElem();
                }

                if (anim != null)
                {
                    string animName = "CharacterDetailFadeout";
                    anim.Play(animName);
                }

                // The coroutine does the rest of the close after the fade-out stops.
                StartCoroutine(OnCloseAnimation());
            }
        }

        public void OnJumpScene()
        {
            // The history entry is popped unconditionally before the scene jump. The evolution
            // panel reaches this method through its JumpScene event.
            HistoryManager.PopBackableElem();
            JumpScene();
        }

        public void OnSwitch()
        {
            if (bDetail)
            {
                this.OnRetsuden();
            }
            else
            {
                this.OnDetail();
            }
            // The flag flips after the switch, so each call alternates between the two panels.
            this.bDetail = !this.bDetail;
        }

        public void OnRetsuden()
        {
            detailPanel.OnFadeout();
            retsudenPanel.OnFadein(callBackRetsuden);
            buttonsCtrl.OnRetsuden();
        }

        public void OnDetail()
        {
            retsudenPanel.OnFadeout();
            // Fading back in to detail also raises callBackRetsuden.
            detailPanel.OnFadein(callBackRetsuden);
            buttonsCtrl.OnDetail();
        }

        private void OnDetailImmediately()
        {
            // Sets bDetail so that the next OnSwitch goes to retsuden.
            bDetail = true;
            retsudenPanel.OnFadeoutImmediately();
            detailPanel.OnFadeinImmediately();
            buttonsCtrl.OnDetail();
        }

        /// <summary>
        /// 周りの進化演出ボタン押下後のみ、進化演出表示
        /// </summary>
        public void ShowEvolutionPanel()
        {
            if (evolutionPanelPrefab != null && userCharacterModel != null)
            {
                GameObject child = NGUITools.AddChild(this.gameObject, evolutionPanelPrefab);
                var script = child.GetComponent<EvolutionPanelController>();
                // The child's scene jump is routed through OnJumpScene, so this screen's history
                // entry is popped first.
                script.JumpScene += OnJumpScene;
                script.Initialize(userCharacterModel);
            }
        }

        public void SetPanelDepth(int depth)
        {
            this.mainPanel.depth = depth;
            // Refresh is called so the new depth takes effect on the panel.
            this.mainPanel.Refresh();
        }

        public void SetPanelSortingOrder(int sortingOrder)
        {
            this.mainPanel.sortingOrder = sortingOrder;
            this.mainPanel.Refresh();
        }

        #endregion Private method

        #region Coroutine

        IEnumerator OnCloseAnimation()
        {
            if (anim != null)
            {
                // Waits one frame at a time while the fade-out plays. With no Animation component,
                // it continues at once.
                while (anim.isPlaying)
                {
                    yield return 0;
                }
            }
            if (bUnloadTexture)
            {
                charaParamsCtrl.UnloadTexture();
            }
            // Closing is raised before the optional Destroy, so handlers can still reach this
            // object.
            Closing();

            TouchGuardManager.Unguard(TouchGuardKey);
            if (destroyOnClose)
            {
                Destroy(gameObject);
            }
        }

        #endregion Coroutine

        #region Sprite 切り替え

        /// <summary>
        /// 選考済み前提でSpriteの有無を画面から切り替える.
        /// </summary>
        /// <param name="character"></param>
        private void InitializeUntransmittableMessage(CharacterModel character)
        {
            // Find returns the first innate trait that is inheritable, or null when there is none.
            ITrait inheritableTrait = character.TraitModel.InnateTraits.Find(trait =>
            {
                return trait.IsInheritable;
            });

            // With no inheritable trait, the untransmittable sprite is shown with anchor preset 0.
            // Otherwise it is hidden and preset 1 is used.
            if (inheritableTrait == null)
            {
                NGUITools.SetActive(untransmittableSprite, true);
                uiAnchorPresetterForUntransmittable.ApplyPreset(0);
            }
            else
            {
                NGUITools.SetActive(untransmittableSprite, false);
                uiAnchorPresetterForUntransmittable.ApplyPreset(1);
            }
        }

        #endregion
    }
}
