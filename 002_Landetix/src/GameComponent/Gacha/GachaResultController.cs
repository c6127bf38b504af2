/*
 * Runs the gacha result screen as a state machine that reveals each drawn character in turn with a
 * still, particle effects, sound and voice, and then switches to a detail view with an icon grid.
 * The parameterised Initialize caches the draw results, builds characterModelList and then enters
 * Wait. From Wait the machine moves through In, then Info, then ToNext, which either loops back to
 * Wait for the next character or moves on through ToResult to Result. Skip taps and the back key
 * move the machine forward. StateBack fades out and hands control to OnStateBackAction. The states
 * share characterModelList, showedCharacterCount and the effect fields, which ClearAllObjects
 * destroys between reveals.
 */
using TeldaRel;
using TeldaRel.DeAL;
using System;
using System.Collections.Generic;
using System.Linq;
using Landetix.Dao.MutableDao;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.CharacterDetail;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Tutorial;
using Landetix.GameComponent.Common.UI;
using Landetix.Library.Resource;
using Landetix.Model;
using Landetix.Model.Character;
using Landetix.Model.Gacha;
using UnityEngine;
using Landetix.Dao.MasterData;
using TeldaRel.Scene;
using TeldaRel.Localize;
using static Landetix.Dao.MasterData.TutorialProcess;


namespace Landetix.GameComponent.Gacha
{
    public class GachaResultController : GachaStateMachineObjectBase<GachaResultController, GachaResultController.State>, IBackKeyAcceptable
    {
        public enum State
        {
            Wait,
            In,
            Info,
            ToNext,
            ToResult,
            Result,
            Back
        }

        enum ToggleButtonStatus
        {
            Opened,
            Closed
        }

        enum CharacterDetailStatus
        {
            Detail,
            Retsuden
        }

        enum BackFlareEffectType
        {
            Rarity4,
            AboveRarity5
        }

        /// <summary>
        /// These arrays are indexed by casting ToggleButtonStatus and CharacterDetailStatus, so the
        /// order of their entries must match the order of those enums.
        /// </summary>
        private readonly string[] toggleButtonSpriteName = { "gacha_result_toggle_button_a", "gacha_result_toggle_button_b" };
        private readonly string[] detailToggleButtonSpriteName = { "gacha_resultbtn_details", "gacha_resultbtn_retsuden" };

        /// <summary>
        /// Each event starts as a no-op. OnGachaTopButtonClickFunc decides the outcome of a
        /// top-button press: true moves to State.Back, and false only disables the buttons.
        /// </summary>
        public event Func<bool> OnGachaTopButtonClickFunc = () => { return false; };
        public event Action OnStateBackAction = () => { };
        public event Action OnDoGachaAgainButtonClickAction = () => { };

        [SerializeField]
        private UIWidget anchorWidget;
        [SerializeField]
        private UITexture backgroundTexture;
        [SerializeField]
        private CharacterFullBodyStill characterTexture;
        [SerializeField]
        private GameObject characterShadowObj;
        [SerializeField]
        private GameObject footerParentObj;
        [SerializeField]
        private UIButton toggleButton;
        [SerializeField]
        private UIButton detailToggleButton;
        [SerializeField]
        private GameObject bottomFrameObj;
        [SerializeField]
        private GachaResultBottomFrame bottomFrame;
        [SerializeField]
        private GameObject prefabCharaIcon;
        [SerializeField]
        private Transform parentCharaIcon;
        [SerializeField]
        private GameObject prefabCharaDetail;
        [SerializeField]
        private Collider skipCollider;
        [SerializeField]
        private GameObject gachaTopButton;
        [SerializeField]
        private GameObject doGachaAgainButton;
        [SerializeField]
        private AnimationObject fadeFilter;
        /// <summary>
        /// waitTime is the minimum number of seconds spent in Wait before each reveal. inTime sets
        /// the length of the fade tweens in In and Result. outTime is both the fade length and the
        /// timer limit in ToResult.
        /// </summary>
        [SerializeField]
        private float waitTime;
        [SerializeField]
        private float inTime;
        [SerializeField]
        private float outTime;
        [SerializeField]
        private GameObject prefabAbsorbEffect;
        /// <summary>
        /// prefabSparklingEffect and prefabRarityEffect are indexed by Rarity - 1, so rarity 1 uses
        /// element 0. A null sparkling entry skips that effect. prefabBackFlareEffect is indexed by
        /// BackFlareEffectType.
        /// </summary>
        [SerializeField]
        private GameObject[] prefabSparklingEffect;
        [SerializeField]
        private GameObject prefabFirstGetEffect;
        [SerializeField]
        private GameObject[] prefabRarityEffect;
        [SerializeField]
        private GameObject[] prefabBackFlareEffect;

        /// <summary>
        /// This list is in reveal order, which can differ from gachaResultCache after the assured
        /// character is moved to the end. That is why StateInfo looks up result entries by
        /// CharacterID instead of by index.
        /// </summary>
        private IList<CharacterModel> characterModelList = new List<CharacterModel>();
        private CharacterDetailStatus charaDetailStatus;
        private Transform effectParent;
        private Transform backFlareEffectParent;
        private ParticleSystem absorbEffect;
        private ParticleSystem sparklingEffect;
        private ParticleSystem firstGetEffect;
        private ParticleSystem rarityEffect;
        private ParticleSystem backFlareEffect;
        private CharacterDetailController charaDetailCtrl;
        /// <summary>
        /// Index into both characterModelList and characterIconHighlight of the character currently
        /// shown in the detail view. It starts at 0 so it matches characterModelList[0], which
        /// StateResult shows first.
        /// </summary>
        private int highlightCharacterIconIndex;
        /// <summary>
        /// Maps each filled grid icon to its characterIndex, so a tap handler can find its slot.
        /// </summary>
        private Dictionary<SimpleCharacterIconController, int> characterIconCtrlDic = new Dictionary<SimpleCharacterIconController, int>();
        private List<GachaResultIconHighlightFrame> characterIconHighlight = new List<GachaResultIconHighlightFrame>();
        /// <summary>
        /// Index of the character currently being revealed. StateToNext increments it, and once it
        /// reaches the list count the reveal phase ends.
        /// </summary>
        private int showedCharacterCount;
        private List<GachaResultDaoEntry> gachaResultCache;
        /// <summary>
        /// Key that the toggle handlers pass to TouchGuardManager.Guard. The callbacks registered
        /// in StateResult release it when the detail controller reports that its switch is done.
        /// </summary>
        private readonly string ToggleModeGuardKey = "GachaResultController.ToggleModeGuardKey";
        /// <summary>
        /// Set in In, stopped in ToNext and cleared in ToResult after the voice bank is unloaded.
        /// </summary>
        private AudioEvent playingVoice;
        private GachaPortalBannerMasterEntry portalBannerEntry;
        private int sakashoProductLabel;

        public override void Initialize()
        {
            base.Initialize();

            // States are added in the same order as the State enum values.
            stateList.Add(new StateWait());
            stateList.Add(new StateIn());
            stateList.Add(new StateInfo());
            stateList.Add(new StateToNext());
            stateList.Add(new StateToResult());
            stateList.Add(new StateResult());
            stateList.Add(new StateBack());

            stateMachine = new StateMachine<GachaResultController>(this);

            ChangeState(State.Wait);
        }

        /// <summary>
        /// Entry point for showing results. The fields are assigned before
        /// MakeResultCharacterIDList because that method reads sakashoProductLabel. Counters are
        /// reset, and the closing call to Initialize() registers the states and enters Wait.
        /// Pushing onto HistoryManager routes the back key to Back().
        /// </summary>
        public void Initialize(GachaPortalBannerMasterEntry portalBannerEntry, int sakashoProductLabel, Transform effectParent, Transform backFlareEffectParent, Transform anchorTransform = null)
        {
            HistoryManager.PushBackableElem(this);
            this.portalBannerEntry = portalBannerEntry;
            this.sakashoProductLabel = sakashoProductLabel;
            this.effectParent = effectParent;
            this.backFlareEffectParent = backFlareEffectParent;
            anchorWidget.SetAnchor(anchorTransform);
            MakeResultCharacterIDList();
            highlightCharacterIconIndex = 0;
            showedCharacterCount = 0;
            backgroundTexture.mainTexture = Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture>(Path.Gacha.ResultBackground());
            bottomFrame.Initialize();
            // The bottom frame's arrow button runs the same handler as toggleButton.
            bottomFrame.OnArrowButtonClickAction = () => { OnToggleButtonClick(); };
            Initialize();
        }

        // IBackKeyAcceptable を用いた戻る処理
        public void Back()
        {
            // During the reveal, the back key skips the remaining characters and goes straight to
            // ToResult. Once the result view or the exit fade is active, it acts like the top
            // button.
            if (IsCurrentState(State.Result) || IsCurrentState(State.Back))
            {
                OnGachaTopButtonClick();
            }
            else
            {
                ChangeState(State.ToResult);
            }
        }

        /// <summary>
        /// Builds one CharacterModel per draw result in server order. If the product has an
        /// assurable item set, the first character meeting that set's minimum rarity is moved to
        /// the end so it is revealed last. For example, rarities [3,5,3,4] with a minimum of 4
        /// become [3,3,4,5].
        /// </summary>
        private void MakeResultCharacterIDList()
        {
            GachaModel gachaModel = ModelFacade.Get<GachaModel>();
            gachaResultCache = gachaModel.GetGachaResult();
            characterModelList.Clear();
            CharacterBuilder characterBuilder = new CharacterBuilder();
            for (int i = 0; i < gachaResultCache.Count; i++)
            {
                characterModelList.Add(characterBuilder.BuildByCharacterID(gachaResultCache[i].CharacterID));
            }

            // アイテムセットを引いているなら、そのアイテムセットのレアリティを最小保障する。
            string[] itemSetNames = gachaModel.GetItemSetNameBySakashoProductLabel(sakashoProductLabel);
            string assuredItemSetName = string.Empty;
            if (itemSetNames != null)
            {
                // When several item sets are assurable, the loop keeps overwriting, so the last
                // one in itemSetNames wins.
                foreach (string itemSetName in itemSetNames)
                {
                    if (gachaModel.IsAssurableItemSet(itemSetName))
                    {
                        assuredItemSetName = itemSetName;
                    }
                }
            }

            if (!string.IsNullOrEmpty(assuredItemSetName))
            {
                uint assuredRarity = gachaModel.MinRarityOfItemSet(assuredItemSetName);
                CharacterModel assuredCharacterModel = null;

                for (int i = 0; i < characterModelList.Count; i++)
                {
                    if (characterModelList[i].Rarity >= assuredRarity)
                    {
                        assuredCharacterModel = characterModelList[i];
                        break;
                    }
                }

                // If no character reaches the assured rarity, the order stays unchanged.
                if (assuredCharacterModel != null)
                {
                    characterModelList.Remove(assuredCharacterModel);
                    characterModelList.Add(assuredCharacterModel);
                }
            }
        }

        public void OnGachaTopButtonClick()
        {
            // The null check and the return value together decide between the animated exit and
            // simply locking the buttons.
            if (OnGachaTopButtonClickFunc != null && OnGachaTopButtonClickFunc())
            {
                ChangeState(State.Back);
            }
            else
            {
                EnableAllButton(false);
            }
        }

        public void OnToggleButtonClick()
        {
            // Does nothing before the Result state has created charaDetailCtrl, and does nothing
            // while exiting.
            if (charaDetailCtrl == null || IsCurrentState(State.Back))
            {
                return;
            }
            TouchGuardManager.Guard(ToggleModeGuardKey);

            // The button stays disabled until the bottom frame's show or hide animation completes.
            // Its sprite is then set to the frame's new state.
            toggleButton.isEnabled = false;
            if (bottomFrame.CurrentState == GachaResultBottomFrame.State.Opened)
            {
                bottomFrame.Hide(() =>
                {
                    toggleButton.normalSprite = toggleButtonSpriteName[(int)ToggleButtonStatus.Closed];
                    toggleButton.isEnabled = true;
                });
            }
            else
            {
                bottomFrame.Show(() =>
                {
                    toggleButton.normalSprite = toggleButtonSpriteName[(int)ToggleButtonStatus.Opened];
                    toggleButton.isEnabled = true;
                });
            }
            // The detail layout switch runs alongside the frame animation. Its
            // callBackSwitchLayout releases the touch guard.
            charaDetailCtrl.SwitchLayout();
        }

        public void OnDetailToggleButtonClick()
        {
            if (charaDetailCtrl == null || IsCurrentState(State.Back))
            {
                return;
            }
            TouchGuardManager.Guard(ToggleModeGuardKey);

            // The button is re-enabled, and the guard released, by the callBackRetsuden registered
            // in StateResult. That callback picks the sprite of the mode opposite to
            // charaDetailStatus, which has already been flipped here.
            detailToggleButton.isEnabled = false;
            if (charaDetailStatus == CharacterDetailStatus.Detail)
            {
                charaDetailCtrl.OnRetsuden();
                charaDetailStatus = CharacterDetailStatus.Retsuden;
            }
            else
            {
                charaDetailCtrl.OnDetail();
                charaDetailStatus = CharacterDetailStatus.Detail;
            }
        }

        public void OnDoGachaAgainButtonClick()
        {
            if (IsCurrentState(State.Back))
            {
                return;
            }
            EnableAllButton(false);
            if (OnDoGachaAgainButtonClickAction != null)
            {
                OnDoGachaAgainButtonClickAction();
            }
        }

        public void OnPressSkipCollider()
        {
            // Only In, Info, ToNext and Back respond to the skip collider. In Info this is the
            // only way forward besides the back key, because StateInfo.Execute does nothing.
            if (!IsCurrentState(State.Wait) && !IsCurrentState(State.ToResult) && !IsCurrentState(State.Result))
            {
                ChangeState(State.ToNext);
            }
        }

        /// <summary>
        /// Destroys the current effects and the detail view. For most effects, the ParticleSystem's
        /// parent object is destroyed, because GetComponentInChildren found the system below the
        /// spawned root. The absorb effect's own object is destroyed instead.
        /// </summary>
        public void ClearAllObjects()
        {
            if (absorbEffect != null)
            {
                Destroy(absorbEffect.gameObject);
            }
            if (sparklingEffect != null)
            {
                Destroy(sparklingEffect.transform.parent.gameObject);
            }
            if (firstGetEffect != null)
            {
                Destroy(firstGetEffect.transform.parent.gameObject);
            }
            if (rarityEffect != null)
            {
                Destroy(rarityEffect.transform.parent.gameObject);
            }
            if (backFlareEffect != null)
            {
                Destroy(backFlareEffect.transform.parent.gameObject);
            }
            if (charaDetailCtrl != null)
            {
                Destroy(charaDetailCtrl.gameObject);
            }
        }

        /// <summary>
        /// Runs before every reveal. It waits at least waitTime seconds and also until the voice
        /// bank is loaded, so the voice played in In can start.
        /// </summary>
        private class StateWait : State<GachaResultController>
        {
            private float timer;

            public override void Enter(GachaResultController owner)
            {
                timer = 0f;
            }

            public override void Execute(GachaResultController owner)
            {
                timer += Time.deltaTime;
                if (timer >= owner.waitTime && GachaCharacterVoicePlayer.IsVoiceBankLoaded())
                {
                    owner.ChangeState(State.In);
                }
            }

            public override void Exit(GachaResultController owner)
            {
            }
        }

        /// <summary>
        /// Shows the still for characterModelList[showedCharacterCount], starts the fade tween and
        /// spawns the absorb, sparkling and, from rarity 4, back-flare effects. It then plays the
        /// character voice.
        /// </summary>
        private class StateIn : State<GachaResultController>
        {
            public override void Enter(GachaResultController owner)
            {
                CharacterModel currentCharacterModel = owner.characterModelList[owner.showedCharacterCount];
                owner.characterTexture.SetTextureWithoutFacePivot(currentCharacterModel.CharacterID);
                owner.fadeFilter.TweenAlpha(null, false, owner.inTime);

                GameObject absorbObj = GachaUITools.SpawnPrefab(owner.prefabAbsorbEffect, owner.effectParent);
                owner.absorbEffect = absorbObj.GetComponentInChildren<ParticleSystem>();
                owner.absorbEffect.Play();
                GameObject sparklingPrefab = owner.prefabSparklingEffect[currentCharacterModel.Rarity - 1];
                if (sparklingPrefab != null)
                {
                    GameObject sparklingObj = GachaUITools.SpawnPrefab(sparklingPrefab, owner.effectParent);
                    owner.sparklingEffect = sparklingObj.GetComponentInChildren<ParticleSystem>();
                    owner.sparklingEffect.Play();
                }

                if (currentCharacterModel.Rarity >= 4)
                {
                    // Rarity 4 maps to index 0, and 5 or higher maps to index 1. For example,
                    // rarity 6 uses prefabBackFlareEffect[1].
                    int index = currentCharacterModel.Rarity == 4 ? (int)BackFlareEffectType.Rarity4 : (int)BackFlareEffectType.AboveRarity5;

                    GameObject flareObj = GachaUITools.SpawnPrefab(owner.prefabBackFlareEffect[index], owner.backFlareEffectParent);
                    owner.backFlareEffect = flareObj.GetComponentInChildren<ParticleSystem>();
                    owner.backFlareEffect.Play();
                }

                owner.playingVoice = GachaCharacterVoicePlayer.PlayVoice(currentCharacterModel.CharacterID);
            }

            public override void Execute(GachaResultController owner)
            {
                // The reveal waits for the absorb particles to stop playing before moving on to
                // Info.
                if (owner.absorbEffect != null && !owner.absorbEffect.isPlaying)
                {
                    Destroy(owner.absorbEffect.gameObject);
                    owner.ChangeState(State.Info);
                }
            }

            public override void Exit(GachaResultController owner)
            {
            }
        }

        /// <summary>
        /// Adds the first-get effect and sound when the result is new, then the rarity effect and
        /// two rarity sounds. It stays in this state until the player taps the skip collider.
        /// </summary>
        private class StateInfo : State<GachaResultController>
        {
            public override void Enter(GachaResultController owner)
            {
                CharacterModel currentCharacterModel = owner.characterModelList[owner.showedCharacterCount];
                // The lookup matches on CharacterID because list order may differ. If the same
                // character was drawn twice, both reveals use the first matching entry.
                GachaResultDaoEntry currentResult = owner.gachaResultCache.Find((obj) => { return obj.CharacterID == currentCharacterModel.CharacterID; });
                if (currentResult.IsNew)
                {
                    GameObject firstGetObj = GachaUITools.SpawnPrefab(owner.prefabFirstGetEffect, owner.effectParent);
                    owner.firstGetEffect = firstGetObj.GetComponentInChildren<ParticleSystem>();
                    owner.firstGetEffect.Play();
                    Singleton<DeALAudio>.Instance.Play("GachaCutSE", "FirstCharacter");
                }
                GameObject rarityObj = GachaUITools.SpawnPrefab(owner.prefabRarityEffect[currentCharacterModel.Rarity - 1], owner.effectParent);
                owner.rarityEffect = rarityObj.GetComponentInChildren<ParticleSystem>();
                owner.rarityEffect.Play();
                PlayRaritySE(currentCharacterModel.Rarity);
                PlayRarityStarSE(currentCharacterModel.Rarity);
            }

            public override void Execute(GachaResultController owner)
            {
            }

            public override void Exit(GachaResultController owner)
            {
            }

            private void PlayRaritySE(uint rarity)
            {
                // Seven cues cover rarities 1 to 7. For example, rarity 3 plays
                // RareCharacterAppear, and rarities 5 to 7 share the ultra-rare cue.
                string[] cueName = { "NormalCharacterAppear", "NormalCharacterAppear", "RareCharacterAppear", "SuperRareCharacterAppear", "UltraRareCharacterAppear", "UltraRareCharacterAppear", "UltraRareCharacterAppear" };
                Singleton<DeALAudio>.Instance.Play("GachaCutSE",cueName[rarity-1]);
            }

            private void PlayRarityStarSE(uint rarity)
            {
                // Rarities 1 to 3 share one cue. From 4 upward each rarity has its own, so rarity
                // 5 plays 5StarsAppear.
                string[] cueName = { "AFewStarsAppear", "AFewStarsAppear", "AFewStarsAppear", "4StarsAppear", "5StarsAppear", "6StarsAppear", "7StarsAppear" };
                Singleton<DeALAudio>.Instance.Play("GachaCutSE",cueName[rarity-1]);
            }
        }

        /// <summary>
        /// Advances to the next character. After the last one it goes straight to ToResult with no
        /// per-character fade.
        /// </summary>
        private class StateToNext : State<GachaResultController>
        {
            private TweenAlpha tweenAlpha;

            public override void Enter(GachaResultController owner)
            {
                owner.showedCharacterCount++;
                if (owner.showedCharacterCount >= owner.characterModelList.Count)
                {
                    owner.ChangeState(State.ToResult);
                    return;
                }
                // The fade-completion callback clears effects, removes the still and returns to
                // Wait for the next reveal.
                tweenAlpha = owner.fadeFilter.TweenAlpha(() => {
                        owner.ClearAllObjects();
                        owner.characterTexture.RemoveTexture();
                        owner.ChangeState(State.Wait);
                    }, true, 0.25f);
                owner.playingVoice.Stop();
                Singleton<DeALAudio>.Instance.Play("GachaCutSE","MultipleCharacterAppear");
            }

            public override void Execute(GachaResultController owner)
            {
            }

            public override void Exit(GachaResultController owner)
            {
                // Replacing the finish callback means that, if the state is left early, for
                // example by the back key moving to ToResult, the pending tween no longer clears
                // objects or jumps back to Wait.
                if (tweenAlpha != null)
                {
                    tweenAlpha.SetOnFinished(() => { });
                }
            }
        }

        private class StateToResult : State<GachaResultController>
        {
            private float timer;

            /// <summary>
            /// Disabling skipCollider stops further taps from restarting the reveal flow. The voice
            /// bank is unloaded because no more reveals follow.
            /// </summary>
            public override void Enter(GachaResultController owner)
            {
                owner.skipCollider.enabled = false;
                owner.fadeFilter.TweenAlpha(null, true, owner.outTime);
                timer = 0f;
                GachaCharacterVoicePlayer.UnloadVoiceBank();
                owner.playingVoice = null;
            }

            public override void Execute(GachaResultController owner)
            {
                timer += Time.deltaTime;
                // After outTime seconds the effects are cleared and the still is destroyed, so the
                // reveal states cannot run again on this controller.
                if (timer >= owner.outTime)
                {
                    owner.ClearAllObjects();
                    Destroy(owner.characterTexture.gameObject);
                    owner.ChangeState(State.Result);
                }
            }

            public override void Exit(GachaResultController owner)
            {
            }
        }

        /// <summary>
        /// Builds the final view: the character detail controller showing characterModelList[0],
        /// the footer and, for multi-draws, the icon grid.
        /// </summary>
        private class StateResult : State<GachaResultController>
        {
            public override void Enter(GachaResultController owner)
            {
                owner.characterShadowObj.SetActive(false);
                GameObject charaDetailObj = GachaUITools.SpawnPrefab(owner.prefabCharaDetail, owner.transform);
                owner.charaDetailCtrl = charaDetailObj.GetComponent<CharacterDetailController>();
                owner.charaDetailCtrl.ResetAnchor(owner.transform.parent);
                owner.charaDetailCtrl.InitializeForGacha(owner.characterModelList[0], owner.characterModelList.Count > 1 ? 2 : 0);
                // These callbacks release the touch guard taken by the toggle handlers and
                // re-enable the detail toggle button.
                owner.charaDetailCtrl.callBackSwitchLayout += () => { TouchGuardManager.Unguard(owner.ToggleModeGuardKey); };
                owner.charaDetailCtrl.callBackRetsuden += () => {
                    owner.detailToggleButton.normalSprite = owner.detailToggleButtonSpriteName[(int)(owner.charaDetailStatus == CharacterDetailStatus.Detail ? CharacterDetailStatus.Retsuden : CharacterDetailStatus.Detail)];
                    owner.detailToggleButton.isEnabled = true;
                    TouchGuardManager.Unguard(owner.ToggleModeGuardKey);
                };
                owner.footerParentObj.SetActive(true);

                // 確率アイテムガチャ運営ギミックの場合の処理
                if (owner.portalBannerEntry.ProductType == ProductType.Box)
                {
                    GachaModel gachaModel = ModelFacade.Get<GachaModel>();
                    // For box-type products, the draw-again button is hidden once the player's lot
                    // box is empty.
                    bool playerLotBoxEmpty = gachaModel.IsPlayerLotBoxEmpty(owner.portalBannerEntry);
                    owner.doGachaAgainButton.SetActive(!playerLotBoxEmpty);
                }

                // A single result needs no grid, so the bottom frame and toggle are hidden. With
                // an empty list neither branch runs.
                if (owner.characterModelList.Count == 1)
                {
                    owner.bottomFrameObj.SetActive(false);
                    owner.toggleButton.gameObject.SetActive(false);
                }
                else if (owner.characterModelList.Count > 1)
                {
                    owner.bottomFrameObj.SetActive(true);
                    SpawnCharacterIcon(owner);
                }

                // チュートリアル用のマスクフレームを登録
                Singleton<TutorialDirector>.Instance.RegisterNGUIMaskedGameObject(TouchMaskDataHolder.TutorialMaskID.ToGachaTopButtonSelection, owner.gachaTopButton);

                // ガチャリザルト表示のフロー処理をトリガー
                Singleton<TutorialDirector>.Instance.TryProgress(TutorialFlowTrigger.FirstGachaResultShown, null);

                // After the fade tween finishes, the filter sprite is left black with alpha 0 for
                // the next fade, such as the one in StateBack.
                owner.fadeFilter.TweenAlpha(
                    () =>
                    {
                        owner.fadeFilter.SelfObject.GetComponent<UISprite>().color = Color.black;
                        owner.fadeFilter.SelfObject.GetComponent<UISprite>().alpha = 0f;
                    },
                    false, owner.inTime);
            }

            public override void Execute(GachaResultController owner)
            {
            }

            public override void Exit(GachaResultController owner)
            {
            }

            /// <summary>
            /// Lays out a fixed 2 by 5 grid with 125-unit spacing. Slot index is row * 5 + column,
            /// so row 1, column 2 is slot 7 at (250, -125). Slots past the result count are locked
            /// and disabled, and results beyond ten get no icon.
            /// </summary>
            private void SpawnCharacterIcon(GachaResultController owner)
            {
                owner.characterIconCtrlDic.Clear();
                owner.characterIconHighlight.Clear();

                for (int row = 0; row < 2; row++)
                {
                    for (int column = 0; column < 5; column++)
                    {
                        Vector3 position = new Vector3(column * 125, row * -125);
                        GameObject charaIconObj = GachaUITools.SpawnPrefab(owner.prefabCharaIcon, position, owner.parentCharaIcon);
                        SimpleCharacterIconController ctrl = charaIconObj.GetComponent<SimpleCharacterIconController>();

                        int characterIndex = row * 5 + column;
                        if (characterIndex >= owner.characterModelList.Count)
                        {
                            ctrl.Lock();
                            charaIconObj.GetComponentInChildren<UIButton>().isEnabled = false;
                        }
                        else
                        {
                            owner.StartCoroutine(ctrl.GetInitializer(Singleton<CachedResourceManager>.Instance.ResourceCache, owner.characterModelList[characterIndex]));
                            ctrl.Tapped += (charaCtrl) =>
                            {
                                // Tapping the already highlighted icon does nothing. Otherwise the
                                // highlight moves, the old icon's button is re-enabled, the new
                                // icon's button is disabled and the detail view is rebuilt for
                                // that character.
                                if (owner.characterIconCtrlDic[charaCtrl] != owner.highlightCharacterIconIndex)
                                {
                                    GachaResultIconHighlightFrame currentHighlightFrame = owner.characterIconHighlight[owner.highlightCharacterIconIndex];
                                    GachaResultIconHighlightFrame nextHighlightFrame = owner.characterIconHighlight[owner.characterIconCtrlDic[ctrl]];

                                    currentHighlightFrame.Hide();
                                    nextHighlightFrame.Show();

                                    currentHighlightFrame.gameObject.GetComponentInParent<UIButton>().isEnabled = true;
                                    nextHighlightFrame.gameObject.GetComponentInParent<UIButton>().isEnabled = false;

                                    owner.highlightCharacterIconIndex = owner.characterIconCtrlDic[ctrl];
                                    owner.charaDetailCtrl.InitializeForGacha(owner.characterModelList[owner.highlightCharacterIconIndex], 2);
                                }
                            };
                            owner.characterIconCtrlDic.Add(ctrl, characterIndex);
                            // Frames are appended only for filled slots, in slot order, so a
                            // frame's position in this list equals its characterIndex.
                            owner.characterIconHighlight.Add(charaIconObj.GetComponentInChildren<GachaResultIconHighlightFrame>());
                        }
                    }
                }
                // The initial highlight goes on slot 0, matching the character that
                // charaDetailCtrl was initialised with.
                GachaResultIconHighlightFrame firstFrame = owner.characterIconHighlight[owner.highlightCharacterIconIndex];
                firstFrame.Show();
                firstFrame.gameObject.GetComponentInParent<UIButton>().isEnabled = false;
            }
        }

        /// <summary>
        /// Locks all buttons, runs a 0.25 second fade, then invokes OnStateBackAction so the owner
        /// can leave the screen.
        /// </summary>
        private class StateBack : State<GachaResultController>
        {
            public override void Enter(GachaResultController owner)
            {
                owner.EnableAllButton(false);
                owner.fadeFilter.TweenAlpha(
                    () =>
                    {
                        if (owner.OnStateBackAction != null)
                        {
                            owner.OnStateBackAction();
                        }
                    },
                    true, 0.25f);
            }

            public override void Execute(GachaResultController owner)
            {
            }

            public override void Exit(GachaResultController owner)
            {
            }
        }
    }
}
