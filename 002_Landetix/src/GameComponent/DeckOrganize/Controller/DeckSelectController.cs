/*
 * Shows one snapping, horizontally scrolled deck view per entry of a deck map, and lets the player
 * pick a deck, drag characters between slots, rename the deck and ask for auto organize.
 * GetInitializer must finish first: it creates and initializes a base controller per deck,
 * subscribes to their character events, wires the scroll snapper and adds unit masks, and
 * LateUpdate does nothing until then. Each snap sets CurrentDeckID from the page index and
 * re-enables the buttons that a swipe or flick disabled. The press, drag and drop handlers share
 * the drag and drop target fields to build a floating copy, pick a drop slot and raise
 * CharacterSwapped. The opening and closing coroutines play animator takes and wait on flags set
 * by the animation callbacks.
 */
using TeldaRel;
using TeldaRel.DeAL;
using TeldaRel.Localize;
using MateAnimatorExt;
using static Landetix.Dao.MasterData.TutorialProcess;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Deck.Controller;
using Landetix.GameComponent.Tutorial;
using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.Model;
using Landetix.Model.Animation;
using Landetix.Model.Character;
using Landetix.Model.Deck;
using Landetix.Model.DeckCharacter;
using Landetix.Model.DeckOrganize;
using Landetix.Model.DeckUnit;
using Landetix.Model.WarField;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Landetix.GameComponent.DeckOrganize.Controller
{
    public class DeckSelectController : GameBehaviour
    {
        /// <summary>
        /// Every event starts with an empty handler, so the controller raises them directly without
        /// null checks; CharacterTapped passes this controller followed by the tapped deck, unit
        /// and character controllers.
        /// </summary>
        public event Action<DeckSelectController, SpecialFeatureUserDeckBaseController, SpecialFeatureUserDeckUnitController, SpecialFeatureUserDeckCharacterController> CharacterTapped = (a, b, c, e) => { };
        public event Action SwipeStarted = () => { };
        public event Action SwipeEnded = () => { };
        /// <summary>
        /// Receives the page count and the snapped page index from the scroll snapper, raised only
        /// after CurrentDeckID and the deck name have been updated for that page.
        /// </summary>
        public event Action<int, int> Snapped = (a, b) => { };
        public event Action FlickSnapStarted = () => { };
        public event Action SnapToStarted = () => { };
        /// <summary>
        /// Raised on a drop with both slots described; this controller never moves characters
        /// itself, so handlers must apply the swap to the models.
        /// </summary>
        public event Action<DeckCharacterSwapInfo> CharacterSwapped = (a) => { };
        public event Action DecideButtonTapped = () => { };
        public event Action AutoOrganizeButtonTapped = () => { };
        public event Action<ISpecialFeatureUserCharacter> CharacterDetailRequested = (a) => { };
        /// <summary>
        /// Handlers get the current deck name and a callback; passing null to the callback leaves
        /// the name unchanged.
        /// </summary>
        public event Action<string, Action<string>> DeckNameChangeRequested = (a, b) => { };

        /// <summary>
        /// The UIScrollViewSnapper on this object drives paging and CurrentDeckID.
        /// </summary>
        [SerializeField] GameObject deckScrollView;             // 戦射用デッキのスクロールビューparent.
        [SerializeField] GameObject deckBaseGrid;               // 孫要素として戦射用デッキの載ったUIGridを持つ空のオブジェクト.
        [SerializeField] GameObject deckBasePrefab;             // 戦射用デッキ.
        [SerializeField] GameObject deckUnitFadePrefab;         // ユニットを暗転（交換不可能）させるための大きい正方形の画像が載った共通prefab.
        [SerializeField] GameObject dragPanel;                  // ドラッグ中キャラ表示用のパネル.
        [SerializeField] GameObject draggingCharacterPrefab;    // ドラッグ中キャラ表示用の選択キャラprefab.
        [SerializeField] UITexture background;
        /// <summary>
        /// Disabled when the swap closing animation ends and enabled again when the swap opening
        /// animation runs.
        /// </summary>
        [SerializeField] UIPanel[] panelsUnderControl;          // UIPanelをアンカー以下の子要素で使っていると、scrollviewにマスクがかかって表示されない問題が生じる. 具体的にはスワップデッキ.

        [SerializeField] UISwitchingLabel switchTimingLabel;        // 孫要素のBaseControllerが持つ switchTimingLabel を見つけるため.
        [SerializeField] UISwitchingSprite switchTimingSprite;      // 孫要素のBaseControllerが持つ switchTimingSprite を見つけるため.
        [SerializeField] UIButton uiAutoOrganizeButton;
        [SerializeField] UIButton uiDecideButton;
        [SerializeField] UIScrollViewSnapperPager uiScrollViewSnapperPager;

        [SerializeField] DeckNameController deckNameController;

        /// <summary>
        /// Written only when a snap completes, so it stays at the default 0 until the first snap.
        /// </summary>
        public byte CurrentDeckID { get; private set; }

        /// <summary>
        /// Looks the current ID up in baseControllerMap, so it throws KeyNotFoundException if no
        /// deck has that ID, e.g. before the first snap when no deck has ID 0.
        /// </summary>
        public SpecialFeatureUserDeckBaseController CurrentDeckBaseController
        {
            get { return baseControllerMap[CurrentDeckID]; }
        }

        public UserModel UserModel { get; private set; }

        IDictionary<byte, SpecialFeatureUserDeckModel> deckMap;
        /// <summary>
        /// Snapshot of the deck map's keys taken in GetInitializer; page index i of the snapper
        /// corresponds to deckIDIndex[i], and deck objects are added to the grid in this same
        /// order.
        /// </summary>
        IList<byte> deckIDIndex;


        UIScrollViewSnapper deckScrollViewSnapper;

        /// <summary>
        /// Filled in GetInitializer with one base controller per deck ID; every lookup here throws
        /// for an ID that was not in the deck map.
        /// </summary>
        IDictionary<byte, SpecialFeatureUserDeckBaseController> baseControllerMap;

        Camera uiCamera;
        /// <summary>
        /// Set on each accepted tap; the swap closing animation keeps this unit and fades the other
        /// children of lastTappedDeck, so a tap must have happened first.
        /// </summary>
        GameObject lastTappedUnit;
        GameObject lastTappedDeck;

        /// <summary>
        /// Source slot of the current drag; set when a drag starts and read by the cost checks and
        /// the drop handler.
        /// </summary>
        SpecialFeatureUserDeckCharacterController dragTargetCharacterController;
        SpecialFeatureUserDeckUnitController dragTargetUnitController;
        /// <summary>
        /// Floating copy of the dragged character under dragPanel; while it exists a new drag
        /// cannot start.
        /// </summary>
        GameObject draggingObject;
        /// <summary>
        /// World position of the touch at the last press, used as the origin for drag offsets.
        /// </summary>
        Vector3 dragStartPosition;
        /// <summary>
        /// Local position of the floating copy inside dragPanel when created, used both as the drag
        /// origin and as the return point after a failed drop.
        /// </summary>
        Vector3 draggingObjectOriginalPosition;
        /// <summary>
        /// Slot currently hovered as the drop destination, shown enlarged; null means releasing now
        /// puts the copy back.
        /// </summary>
        SpecialFeatureUserDeckCharacterController dropTargetCharacterController;
        SpecialFeatureUserDeckUnitController dropTargetUnitController;

        AnimatorData animatorData;
        IResourceCache resourceCache;
        /// <summary>
        /// Mirrors the snapper's IsSnapping so LateUpdate raises SwipeStarted and SwipeEnded only
        /// on transitions.
        /// </summary>
        bool isSwiping = false;
        /// <summary>
        /// Cleared before the matching take is played and set by the animation callback; the
        /// coroutines poll it each frame.
        /// </summary>
        bool isOpeningAnimationFinished = false;
        bool isClosingAnimationFinished = false;
        TimeLine timeLine;
        bool isInitialized = false;
        bool isSpecialOrganize;
        /// <summary>
        /// Cost limit passed to each unit's IsCostOverIfSet when marking slots that cannot accept a
        /// swap.
        /// </summary>
        uint deckCostMax;
        uint? rarityTotalMax;
        /// <summary>
        /// Null means no limited war field: hidden decks are then redirected in SnapToDeckID and
        /// auto organize depends only on restrictions.
        /// </summary>
        bool? limitedWarField;
        IUnitRestrictions unitRestrictions;

        /// <summary>
        /// The member names are passed to the animator as strings through ToString, so renaming a
        /// member changes which take is requested.
        /// </summary>
        enum MainAnimationTake
        {
            OpeningForFirst,
            OpeningForAutoOrganize,
            ClosingForAutoOrganize,
            OpeningForSwap,
            ClosingForSwap,
        }

        /// <summary>
        /// Null is the first display of the screen; it plays the first-time take and snaps to the
        /// requested deck.
        /// </summary>
        public enum OpeningAnimationType
        {
            Null,
            ForSwapScene,
            ForAutoOrganizeScene
        }

        /// <summary>
        /// Only the two scene types are handled when closing; Null reaches the exception branch.
        /// </summary>
        public enum ClosingAnimationType
        {
            Null,
            ForSwapScene,
            ForAutoOrganizeScene
        }

        void Awake()
        {
            // 必須コンポーネントが足りないオブジェクトを登録しているとエラー.
            Validator.HasComponent<BaseController>(deckBasePrefab);
            Validator.HasComponent<UIWidget>(deckBasePrefab);
            // GetInitializer reads UIScrollViewSnapper from the scroll view without a null check,
            // so a missing component would fail there later.
            Validator.HasComponent<UIScrollViewSnapper>(deckScrollView);
        }

        /// <summary>
        /// Detects swipe edges once per frame after other updates; the buttons disabled here are
        /// re-enabled only in ChildScrollViewSnapped, not when the swipe ends.
        /// </summary>
        void LateUpdate()
        {
            if (!isInitialized)
            {
                return;
            }
            // Start edge: the snapper began moving while the last known state was idle.
            if (!isSwiping && IsSwiping())
            {
                isSwiping = true;
                uiAutoOrganizeButton.gameObject.GetComponent<Collider>().enabled = false;
                uiDecideButton.gameObject.GetComponent<Collider>().enabled = false;
                deckNameController.ChangeButtonCollider.enabled = false;
                SwipeStarted();
            }
            // End edge only raises SwipeEnded; the buttons stay disabled until the snap handler
            // runs.
            if (isSwiping && !IsSwiping())
            {
                isSwiping = false;
                SwipeEnded();
            }
        }

        /// <summary>
        /// Has the snapper refresh its layout after grid children changed; run one frame late by
        /// GetLateStarter.
        /// </summary>
        void LateStart()
        {
            deckScrollViewSnapper.OnGriddedComponentUpdated();
        }

        /// <summary>
        /// Coroutine that builds the screen; the caller must run it to the end before using the
        /// controller, and a SpecialPVP war field requires rarityTotalMax, whose Value throws
        /// InvalidOperationException when it is null.
        /// </summary>
        public IEnumerator GetInitializer(Camera uiCamera, IResourceCache resourceCache, IDictionary<byte, SpecialFeatureUserDeckModel> deckMap, UserModel userModel, uint deckCostMax, TimeLine timeLine, bool isSpecialOrganize, IUnitRestrictions unitRestrictions, UIAtlas additiveDeckUIAtlas, uint? rarityTotalMax = null, bool? limitedWarField = null)
        {
            this.uiCamera = uiCamera;
            this.resourceCache = resourceCache;
            this.UserModel = userModel;
            this.deckCostMax = deckCostMax;
            this.timeLine = timeLine;
            this.isSpecialOrganize = isSpecialOrganize;
            this.unitRestrictions = unitRestrictions;
            this.rarityTotalMax = rarityTotalMax;
            this.limitedWarField = limitedWarField;

            this.deckMap = deckMap;
            // Fixes the order of decks for paging; the grid children, the snapper's enabled IDs
            // and page indices all follow this list.
            this.deckIDIndex = deckMap.Keys.ToList();
            this.deckScrollViewSnapper = deckScrollView.GetComponent<UIScrollViewSnapper>();
            this.baseControllerMap = new Dictionary<byte, SpecialFeatureUserDeckBaseController>();

            foreach (var deckID in deckIDIndex)
            {
                var deckModel = deckMap[deckID];
                var deckObj = NGUITools.AddChild(deckBaseGrid, deckBasePrefab);

                var deckBaseController = deckObj.GetComponent<SpecialFeatureUserDeckBaseController>();
                baseControllerMap[deckID] = deckBaseController;

                IEnumerator deckBaseControllerInitializeRoutine;
                // Picks the base initializer by the global war field type: SpecialArena and
                // SpecialPVP get their own setups, every other type gets the plain one.
                switch (ModelFacade.Get<WarFieldModel>().WarFieldType)
                {
                    case WarFieldType.SpecialArena:
                        deckBaseControllerInitializeRoutine = deckBaseController.GetSpecialInitializer(uiCamera, resourceCache, deckModel, userModel, deckCostMax, timeLine, additiveDeckUIAtlas);
                        break;
                    case WarFieldType.SpecialPVP:
                        deckBaseControllerInitializeRoutine = deckBaseController.GetSpecialPVPInitializer(uiCamera, resourceCache, deckModel, userModel, rarityTotalMax.Value, timeLine);
                        break;
                    default:
                        deckBaseControllerInitializeRoutine = deckBaseController.GetInitializer(resourceCache, deckModel, deckCostMax, timeLine, additiveDeckUIAtlas);
                        break;
                }

                // Runs the nested initializer one step per frame; whatever it yields is discarded,
                // so a nested wait object does not delay beyond a single frame.
                while (deckBaseControllerInitializeRoutine.MoveNext())
                {
                    yield return null;
                }

                // Subscribed only after the deck finished initializing, so character events raised
                // during initialization do not reach this controller.
                deckBaseController.CharacterPress += this.ChildCharacterPress;
                deckBaseController.CharacterLongTapped += this.ChildCharacterLongTapped;
                deckBaseController.CharacterTapped += this.ChildCharacterTapped;
                deckBaseController.CharacterBeginSwipe += this.ChildCharacterBeginSwipe;
                deckBaseController.CharacterDragStarted += this.ChildCharacterDragStarted;
                deckBaseController.CharacterDragging += this.ChildCharacterDragging;
                deckBaseController.CharacterDropped += this.ChildCharacterDropped;

                // Zero-pads the deck ID, e.g. ID 3 becomes "03", so ordering by object name
                // follows numeric order for IDs 0 to 99.
                deckObj.name = String.Format("{0:D2}", deckBaseController.DeckModel.DeckID);
            }

            // 中間のデッキを見えるようにする.
            var grid = deckBaseGrid.GetComponent<UIGridExt>();
            grid.Reposition(MateAnimatorExt.MateAnimationExecutor.PendingExecutor);

            // Requires a deck with ID 1 in the map; without one the indexer throws
            // KeyNotFoundException.
            deckMap[1].VerifyExistance();
            // The snapper's pages are the IDs in deckIDIndex order, matching the index lookups in
            // ChildScrollViewSnapped.
            deckScrollViewSnapper.EnableIDs = deckIDIndex;
            deckScrollViewSnapper.Snapped += this.ChildScrollViewSnapped;
            deckScrollViewSnapper.FlickSnapStarted += this.ChildScrollViewFlickSnapStarted;
            deckScrollViewSnapper.SnapToStarted += this.ChildScrollViewSnapToStarted;

            // All calls set the same single button, so afterwards it reflects the last deck
            // enumerated until a snap re-evaluates it for the current deck.
            foreach (var deckID in deckMap.Keys)
            {
                ControllAutoOrganizeButton(deckID);
            }

            // Runs once right after creation; first every unit of every deck gets a fade mask,
            // then only restricted units get a restriction mask.
            Action setupUnitMasks = () =>
            {
                byte unitID;
                byte deckID;

                SyncAllMarkAnimation();
                foreach (var baseController in baseControllerMap.Values)
                {
                    baseController.IsLongTapIconEnabled = true;
                }

                // 中央のデッキ以外の、すべてのデッキのスロット暗転.
                Vector3 center = GetPanelWorldCenter(this.deckScrollView.GetComponent<UIPanel>());

                // FadeControllerをつける.
                foreach (var baseController in baseControllerMap.Values)
                {
                    // Shared with the unit lambda below, which reads it while this deck's units
                    // are visited.
                    deckID = baseController.DeckModel.DeckID;
                    baseController.ForEachUnit((unitController) =>
                    {
                        var maskObj = NGUITools.AddChild(unitController.gameObject, deckUnitFadePrefab);
                        var deckUnitFadeController = maskObj.GetComponent<DeckUnitFadeController>();
                        deckUnitFadeController.CenterWorldPosition = center;
                        deckUnitFadeController.BasePoint = this.uiCamera.gameObject.transform;
                        deckUnitFadeController.FadeOutThreshold = 600.0f;
                    });
                    // Second pass over the same units; units with no restriction for this deck
                    // keep only the fade mask.
                    baseController.ForEachUnit((unitController) =>
                    {
                        unitID = unitController.DeckUnitViewModel.DeckUnitModel.UnitID;
                        var restriction = unitRestrictions.GetRestriction(deckID, unitID);
                        if (restriction == null)
                        {
                            return;
                        }

                        // デッキユニットにマスクをかける.
                        var maskObj = NGUITools.AddChild(unitController.gameObject, Resources.Load<GameObject>("Prefabs/NPCWarField/Deck/DeckUnitMask"));
                        if (maskObj != null)
                        {
                            var label = maskObj.GetComponentInChildren<UILabel>();
                            if (label != null)
                            {
                                label.text = restriction.Message;
                            }
                            var pos = maskObj.transform.localPosition;
                            pos.z = 10.0f;
                            maskObj.transform.localPosition = pos;
                        }

                        // Long tap icons are turned off on the restricted unit and on every slot
                        // in it, matching IsUnitRestrictedToOrganize, which makes all input on
                        // these slots ignored.
                        unitController.IsLongTapIconEnabled = false;
                        unitController.ForEachCharacter((slotID, characterController) =>
                        {
                            characterController.IsLongTapIconEnabled = false;
                        });
                    });
                }
            };
            setupUnitMasks();

            // From here LateUpdate starts tracking swipes.
            this.isInitialized = true;
            yield break;
        }

        /// <summary>
        /// Sets up the pager with the deck count and the requested deck (1 when none is given),
        /// then plays the take for the scene being returned from.
        /// </summary>
        public IEnumerator GetOpeningAnimation(OpeningAnimationType type, byte? deckID)
        {
            uiScrollViewSnapperPager.Initialize(deckMap.Keys.Count, deckID.HasValue ? deckID.Value : 1);
            if (type == OpeningAnimationType.Null)
            {
                // First display: the take starts at time 0, one frame passes, then the view jumps
                // without animation to the requested deck or to the first key when none is given.
                this.animatorData.Stop();
                this.animatorData.PlayAtTime(MainAnimationTake.OpeningForFirst.ToString(), 0.0f, false);
                yield return null;
                SnapToDeckID(deckID.HasValue ? deckID.Value : deckIDIndex[0], true, null);
            }
            else if (type == OpeningAnimationType.ForSwapScene)
            {
                this.animatorData.Stop();
                this.animatorData.PlayAtTime(MainAnimationTake.OpeningForSwap.ToString(), 0.0f, false);

                // Undoes the swap closing fade: every child of the current deck goes back to full
                // alpha, so each child must carry a UIWidget.
                foreach (Transform child in CurrentDeckBaseController.gameObject.transform)
                {
                    child.gameObject.GetComponent<UIWidget>().alpha = 1.0f;
                }

                SetPanelsEnabled(true);
            }
            else if (type == OpeningAnimationType.ForAutoOrganizeScene)
            {
                // The tutorial is notified before the opening take and again after
                // OpeningAnimationFinished ends the wait.
                TutorialDirector.Instance.TryProgress(TutorialFlowTrigger.TrainingStageEnter);

                // 念のためフラグをクリアしておく.
                {
                    this.isOpeningAnimationFinished = false;
                    this.animatorData.Stop();
                    this.animatorData.PlayAtTime(MainAnimationTake.OpeningForAutoOrganize.ToString(), 0.0f, false);

                    while (!isOpeningAnimationFinished)
                    {
                        yield return null;
                    }
                }

                TutorialDirector.Instance.TryProgress(TutorialFlowTrigger.TrainingTeamOrganizeStart);
            }
            else
            {
                throw new Exception("Impossible!");
            }
        }

        public IEnumerator GetClosingAnimation(ClosingAnimationType type)
        {
            // Fades every child of the tapped deck except the tapped unit over 0.3 seconds, hides
            // the tapped unit at once, plays the swap take, then waits for all fades before
            // disabling the panels.
            if (type == ClosingAnimationType.ForSwapScene)
            {
                // NGUIのアニメーションを待つ.
                var waitCount = 0u;
                var waitedCount = 0u;
                GameObject selected = null;

                // The tapped unit must be a direct child of the tapped deck, otherwise selected
                // stays null and the alpha assignment below throws.
                foreach (Transform child in lastTappedDeck.transform)
                {
                    if (child.gameObject == lastTappedUnit)
                    {
                        selected = child.gameObject;
                        continue;
                    }

                    var tween = TweenAlpha.Begin(child.gameObject, 0.3f, 0.01f);

                    // Counts started fades and the finished callbacks count up, e.g. three other
                    // children give waitCount 3 and the loop ends once all three report.
                    waitCount++;
                    tween.AddOnFinished(() => { waitedCount++; });
                }

                selected.GetComponent<UIWidget>().alpha = 0.01f; // 0にするとTweenAlphaが動作対象としてみなさない場合があるので0.01f

                this.animatorData.Stop();
                this.animatorData.PlayAtTime(MainAnimationTake.ClosingForSwap.ToString(), 0.0f, false);

                // Always spends at least one frame before checking the counters, even when there
                // were no fades.
                yield return null;
                while (waitedCount < waitCount)
                {
                    yield return null;
                }
                // Panels listed in panelsUnderControl stay disabled until the swap opening
                // animation enables them.
                SetPanelsEnabled(false);
            }
            else if (type == ClosingAnimationType.ForAutoOrganizeScene)
            {
                // 念のためフラグをクリアしておく.
                this.isClosingAnimationFinished = false;
                this.animatorData.Stop();
                this.animatorData.PlayAtTime(MainAnimationTake.ClosingForAutoOrganize.ToString(), 0.0f, false);

                while (!isClosingAnimationFinished)
                {
                    yield return null;
                }
            }
            else
            {
                throw new Exception("Impossible!");
            }
            yield break;
        }

        // アニメーションから呼ばれる.
        public void ClosingAnimationFinished()
        {
            this.isClosingAnimationFinished = true;
        }

        // アニメーションから呼ばれる.
        public void OpeningAnimationFinished()
        {
            this.isOpeningAnimationFinished = true;
        }

        /// <summary>
        /// Reports the snapper's snapping state, so a flick or programmatic snap also counts as
        /// swiping here.
        /// </summary>
        public bool IsSwiping()
        {
            return deckScrollViewSnapper.IsSnapping;
        }

        /// <summary>
        /// Throws KeyNotFoundException for an ID that was not in the deck map.
        /// </summary>
        public void UpdateUserCharacter(byte deckID)
        {
            baseControllerMap[deckID].UpdateUserCharacter();
        }

        /// <summary>
        /// Scans every slot of every deck and redraws only those holding the given instance, so a
        /// character placed in several decks is refreshed in each.
        /// </summary>
        public void UpdateCharacterView(uint instanceID)
        {
            foreach (var baseController in baseControllerMap.Values)
            {
                //UpdateView
                baseController.ForEachUnitAndCharacter(
                (unitController, characterController) =>
                {
                    if (!characterController.ViewModel.HasCharacter) return;
                    if (characterController.ViewModel.SpecialFeatureUserCharacterModel.InstanceID != instanceID) return;

                    characterController.UpdateView();
                });
            }
        }

        /// <summary>
        /// Hidden deck IDs are replaced by the user's previous current deck only when
        /// limitedWarField is null; the resulting ID must still be in deckIDIndex or an exception
        /// is thrown.
        /// </summary>
        public void SnapToDeckID(byte deckID, bool immediately = false, Action callback = null)
        {
            if (DeckConst.HiddenByUserDeckIds.Contains(deckID))
            {
                if (limitedWarField == null)
                {
                    {
                        deckID = ModelFacade.Get<UserModel>().BeforeCurrentDeckID;
                    }
                }
            }

            // Converts the ID to its page, e.g. keys {1, 2, 5} and deck 5 give page 2.
            int index = deckIDIndex.IndexOf(deckID);
            if (index < 0)
            {
                var msg = "deck: " + deckID + " was not found!";
                throw new Exception(msg);
            }
            SnapToIndex((uint)index, immediately, callback);
        }

        public SpecialFeatureUserDeckBaseController GetBaseControllerOf(byte deckID)
        {
            return baseControllerMap[deckID];
        }

        public void OnDecideButtonTapped()
        {
            DecideButtonTapped();
        }

        public void OnDeckNameChange()
        {
            // The callback reads CurrentDeckID when it runs, so the name is written to whichever
            // deck is current at that moment.
            DeckNameChangeRequested(deckMap[CurrentDeckID].Name, (name) =>
            {
                if (name != null)
                {
                    deckMap[CurrentDeckID].Name = name;
                    UpdateDeckName();
                    TeldaRel.Transaction.HeapManager.UpdateDirtyDao(false, null, true);
                }
            });
        }

        void UpdateDeckName()
        {
            deckNameController.DeckName = deckMap[CurrentDeckID].Name;
        }

        IEnumerator GetLateStarter()
        {
            yield return null;
            LateStart();
        }

        void AutoOrganizeButtonClicked()
        {
            AutoOrganizeButtonTapped();
        }

        /// <summary>
        /// Aligns the timing of the mark sprites and detail labels across all decks so they animate
        /// together.
        /// </summary>
        void SyncAllMarkAnimation()
        {
            foreach (var baseController in baseControllerMap.Values)
            {
                baseController.SyncMarkSpriteTiming();
                baseController.SyncDetailLabelTiming();
            }
        }

        void SnapToIndex(uint index, bool immediately = false, Action callback = null)
        {
            deckScrollViewSnapper.SnapTo(index, immediately, callback);
        }

        /// <summary>
        /// Maps the snapped page to its deck, e.g. keys {1, 2, 3} and page 2 give deck 3; the
        /// user's current deck is updated only outside special organize.
        /// </summary>
        void ChildScrollViewSnapped(int pages, int snapped)
        {
            this.CurrentDeckID = deckIDIndex[snapped];

            if (!this.isSpecialOrganize)
            {
                this.UserModel.CurrentDeckID = this.CurrentDeckID;
            }

            // Re-enables the buttons disabled when a swipe or flick began, then re-evaluates auto
            // organize for the new deck.
            uiAutoOrganizeButton.gameObject.GetComponent<Collider>().enabled = true;
            uiDecideButton.gameObject.GetComponent<Collider>().enabled = true;
            deckNameController.ChangeButtonCollider.enabled = true;
            ControllAutoOrganizeButton(CurrentDeckID);

            UpdateDeckName();
            Snapped(pages, snapped);
        }

        /// <summary>
        /// Disables the buttons as soon as a flick snap starts, before LateUpdate sees the snapper
        /// moving.
        /// </summary>
        void ChildScrollViewFlickSnapStarted()
        {
            uiAutoOrganizeButton.gameObject.GetComponent<Collider>().enabled = false;
            uiDecideButton.gameObject.GetComponent<Collider>().enabled = false;
            deckNameController.ChangeButtonCollider.enabled = false;
            FlickSnapStarted();
        }

        void ChildScrollViewSnapToStarted()
        {
            SnapToStarted();
        }

        /// <summary>
        /// Press down records the touch origin and bounces the slot; release settles any drag: the
        /// copy returns or is removed, cost marks are cleared and a successful drop is handed to
        /// the drop target.
        /// </summary>
        void ChildCharacterPress(SpecialFeatureUserDeckBaseController baseController, SpecialFeatureUserDeckUnitController unitController, SpecialFeatureUserDeckCharacterController characterController, bool isDown)
        {
            // All input on a restricted unit is ignored, including the release.
            if (IsUnitRestrictedToOrganize(baseController, unitController))
            {
                return;
            }

            if (isDown)
            {
                // Update dragStartedPosition
                dragStartPosition = this.uiCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);

                // タップ時にキャラクターをビヨンビヨンさせる演出.
                if (this.draggingObject == null)
                {
                    characterController.Bounce();
                    characterController.IsGrayOut = true;
                }
            }
            else
            {
                if (this.draggingObject != null)
                {
                    // 1. ドラッグ失敗したらもとに戻す.
                    if (this.dropTargetCharacterController == null)
                    {
                        // The copy slides back for 0.15 seconds and is destroyed only when the
                        // tween ends; until then draggingObject is still set, so a new drag cannot
                        // start.
                        var tween = TweenPosition.Begin(draggingObject, 0.15f, draggingObjectOriginalPosition);
                        tween.method = UITweener.Method.EaseIn;
                        tween.AddOnFinished(
                            () =>
                            {
                                GameObject.Destroy(this.draggingObject);
                            });
                    }
                    // 2. ドロップに成功したら消して立ち去る.
                    else
                    {
                        GameObject.Destroy(this.draggingObject);
                    }

                    // 不要な「入れ替え不可」グレーマスクを非表示に.
                    baseController.ForEachUnitAndCharacter(this.ClearDropTargetCostOver);
                }

                // ドロップに成功していたら.
                if (this.dropTargetCharacterController != null)
                {
                    // キャラクターが他のユニットに移動した
                    TeldaRel.Singleton<DeALAudio>.Instance.Play("CommonUISE", "Drag_Separate");
                    // The drop target gets the source unit's object, giving it both sides of the
                    // move.
                    dropTargetCharacterController.OnDropped(dragTargetUnitController.gameObject);
                }

                // Clears and shrinks the drop target so the next drag starts without one.
                this.SetDropTarget(null, null);
                characterController.IsGrayOut = false;
            }
        }

        void ChildCharacterLongTapped(SpecialFeatureUserDeckBaseController baseController, SpecialFeatureUserDeckUnitController unitController, SpecialFeatureUserDeckCharacterController characterController)
        {
            if (IsUnitRestrictedToOrganize(baseController, unitController))
            {
                return;
            }

            // Empty slots have no character model, so long tapping them requests nothing.
            if (characterController.ViewModel.SpecialFeatureUserCharacterModel != null)
                CharacterDetailRequested(characterController.ViewModel.SpecialFeatureUserCharacterModel);
        }

        void ChildCharacterTapped(SpecialFeatureUserDeckBaseController baseController, SpecialFeatureUserDeckUnitController unitController, SpecialFeatureUserDeckCharacterController characterController)
        {
            if (IsUnitRestrictedToOrganize(baseController, unitController))
            {
                return;
            }

            // Remembered for the swap closing animation, which keeps this unit visible while
            // fading the rest of the deck.
            lastTappedDeck = baseController.gameObject;
            lastTappedUnit = unitController.gameObject;

            CharacterTapped(this, baseController, unitController, characterController);
        }

        /// <summary>
        /// A press that turns into a scroll swipe removes the gray-out set on press down; this
        /// handler does not check unit restrictions.
        /// </summary>
        void ChildCharacterBeginSwipe(SpecialFeatureUserDeckBaseController baseController, SpecialFeatureUserDeckUnitController unitController, SpecialFeatureUserDeckCharacterController characterController)
        {
            characterController.IsGrayOut = false;
        }

        // On start ally move
        void ChildCharacterDragStarted(SpecialFeatureUserDeckBaseController baseController, SpecialFeatureUserDeckUnitController unitController, SpecialFeatureUserDeckCharacterController characterController)
        {
            if (IsUnitRestrictedToOrganize(baseController, unitController))
            {
                return;
            }

            // Only one drag at a time and only from a slot that holds a character.
            if (draggingObject == null && characterController.ViewModel.SpecialFeatureUserCharacterModel != null)
            {
                TeldaRel.Singleton<DeALAudio>.Instance.Play("CommonUISE", "Drag_Float");

                SetDragTarget(baseController, unitController, characterController);
                SetDraggingTarget(characterController);
            }
        }

        void ChildCharacterDragging(SpecialFeatureUserDeckBaseController baseController, SpecialFeatureUserDeckUnitController unitController, SpecialFeatureUserDeckCharacterController characterController, Vector2 delta)
        {
            if (IsUnitRestrictedToOrganize(baseController, unitController))
            {
                return;
            }

            if (draggingObject != null)
            {
                // add click delta
                var delta2 = this.uiCamera.ScreenToWorldPoint(UICamera.currentTouch.pos + new Vector2(0, 35)) - dragStartPosition;
                // The original local position is converted through dragPanel each frame so the
                // copy moves relative to its starting spot even if the panel moved.
                var draggingObjectOriginalPositionInWorld = draggingObject.transform.parent.TransformPoint(draggingObjectOriginalPosition);
                draggingObject.transform.position = draggingObjectOriginalPositionInWorld + new Vector3(delta2.x, delta2.y, 0);
            }

            // update over character
            if (UICamera.currentTouch.current != null && draggingObject != null && UICamera.currentTouch.current != dragTargetCharacterController.gameObject)
            {
                var newDragTarget = UICamera.currentTouch.current.GetComponent<SpecialFeatureUserDeckCharacterController>();
                // Slots marked cost over by SetDropTargetCostOver cannot become drop targets; the
                // hovered character is paired with the unit passed to this event.
                if (newDragTarget != null && !newDragTarget.ViewModel.IsCostOver)
                {
                    this.SetDropTarget(unitController, newDragTarget);
                }
                else
                {
                    this.SetDropTarget(null, null);
                }
            }
            else
            {
                this.SetDropTarget(null, null);
            }
        }

        /// <summary>
        /// Resets the drop target to the slot reported by this event, then describes both slots in
        /// the swap info; both view models must carry a slot ID because Value is read
        /// unconditionally.
        /// </summary>
        void ChildCharacterDropped(SpecialFeatureUserDeckBaseController baseController, SpecialFeatureUserDeckUnitController unitController, SpecialFeatureUserDeckCharacterController characterController, GameObject dropped)
        {
            if (IsUnitRestrictedToOrganize(baseController, unitController))
            {
                return;
            }

            if (dragTargetCharacterController != null)
            {
                this.SetDropTarget(unitController, characterController);

                var deckModel = baseController.DeckModel;
                var dragTargetUnitModel = dragTargetUnitController.DeckUnitViewModel.DeckUnitModel;
                var dropTargetUnitModel = dropTargetUnitController.DeckUnitViewModel.DeckUnitModel;
                var dragTargetCharacter = dragTargetCharacterController == null ? null : dragTargetCharacterController.ViewModel.SpecialFeatureUserCharacterModel;
                // Dropping on an empty slot gives a null destination character, so the swap info
                // also describes moves into empty slots.
                var dropTargetCharacter = dropTargetCharacterController == null ? null : dropTargetCharacterController.ViewModel.SpecialFeatureUserCharacterModel;

                CharacterSwapped(new DeckCharacterSwapInfo()
                {
                    DeckID = deckModel.DeckID,
                    DragTargetUnitID = dragTargetUnitModel.UnitID,
                    DragTargetSlotID = dragTargetCharacterController.ViewModel.SlotID.Value,
                    DragTargetCharacter = dragTargetCharacter,
                    DropTargetUnitID = dropTargetUnitModel.UnitID,
                    DropTargetSlotID = dropTargetCharacterController.ViewModel.SlotID.Value,
                    DropTargetCharacter = dropTargetCharacter,
                });
            }
        }

        /// <summary>
        /// Builds the floating copy in dragPanel at 70 percent alpha from the source's character
        /// and slot.
        /// </summary>
        void SetDraggingTarget(SpecialFeatureUserDeckCharacterController characterController)
        {
            draggingObject = NGUITools.AddChild(dragPanel, draggingCharacterPrefab);
            draggingObject.GetComponent<UIWidget>().alpha = 0.7f;
            var dragController = draggingObject.GetComponent<SpecialFeatureUserDeckCharacterController>();
            var draggingCharacterViewModel = new SpecialFeatureUserDeckCharacterViewModel(
                    characterController.ViewModel.SpecialFeatureUserCharacterModel,
                    characterController.ViewModel.SlotID,
                    false,
                    false);

            var dragControllerInitializer = dragController.GetInitializer(
                    resourceCache,
                    null,
                    draggingCharacterViewModel,
                    timeLine,
                    null);
            // Runs the copy's initializer to completion in this same frame, so it is fully set up
            // before it is positioned.
            while (dragControllerInitializer.MoveNext())
            {
            }

            // Placed over the source slot, then pushed to local z -2; the resulting local position
            // becomes the drag origin and the return point.
            draggingObject.transform.position = characterController.gameObject.transform.position;
            draggingObject.SetLocalPositionZ(-2);
            draggingObjectOriginalPosition = draggingObject.transform.localPosition;

            // reset component
            GameObject.Destroy(draggingObject.GetComponent<Landetix.GameComponent.Deck.Controller.CharacterController>());
            GameObject.Destroy(draggingObject.GetComponent<UIMultipleEventDragScrollView>());
            GameObject.Destroy(draggingObject.GetComponent<Collider>());

            // animation
            TweenScale.Begin(draggingObject, 0.05f, new Vector3(1.1f, 1.1f, 1.0f));
        }

        /// <summary>
        /// Records the drag source, grays it out and evaluates the cost check for every slot of the
        /// same deck.
        /// </summary>
        void SetDragTarget(SpecialFeatureUserDeckBaseController baseController, SpecialFeatureUserDeckUnitController unitController, SpecialFeatureUserDeckCharacterController dragTarget)
        {
            dragTargetUnitController = unitController;
            dragTargetCharacterController = dragTarget;
            if (dragTargetCharacterController != null)
            {
                dragTargetCharacterController.IsGrayOut = true;
                baseController.ForEachUnitAndCharacter(this.SetDropTargetCostOver);
            }
        }

        /// <summary>
        /// A slot is marked cost over when putting the dragged character into it would exceed
        /// deckCostMax for its unit, or when putting its own character into the source slot would
        /// exceed it for the source unit.
        /// </summary>
        void SetDropTargetCostOver(SpecialFeatureUserDeckUnitController unitController, SpecialFeatureUserDeckCharacterController characterController)
        {
            characterController.ViewModel.ShowCostOver = true;


            var targetIsCostOversIfSet = false;
            // The || short-circuits, so when the destination unit already goes over, the check on
            // the source unit is skipped.
            targetIsCostOversIfSet = targetIsCostOversIfSet || unitController.DeckUnitViewModel.DeckUnitModel.IsCostOverIfSet(
                    characterController.ViewModel.SlotID.Value,
                    dragTargetCharacterController.ViewModel.SpecialFeatureUserCharacterModel,
                    this.deckCostMax);

            targetIsCostOversIfSet = targetIsCostOversIfSet || dragTargetUnitController.DeckUnitViewModel.DeckUnitModel.IsCostOverIfSet(
                    dragTargetCharacterController.ViewModel.SlotID.Value,
                    characterController.ViewModel.SpecialFeatureUserCharacterModel,
                    this.deckCostMax);

            characterController.ViewModel.IsCostOver = targetIsCostOversIfSet;
        }

        /// <summary>
        /// Called for every slot on release; only IsCostOver is reset here.
        /// </summary>
        void ClearDropTargetCostOver(SpecialFeatureUserDeckUnitController unitController, SpecialFeatureUserDeckCharacterController characterController)
        {
            characterController.ViewModel.IsCostOver = false;
        }

        /// <summary>
        /// Shrinks the previous target before enlarging the new one, so at most one slot is
        /// enlarged; passing null just clears it.
        /// </summary>
        void SetDropTarget(SpecialFeatureUserDeckUnitController unitController, SpecialFeatureUserDeckCharacterController dropTarget)
        {
            if (dropTargetCharacterController != null)
            {
                dropTargetCharacterController.IsEnlarged = false;
            }
            dropTargetCharacterController = dropTarget;
            dropTargetUnitController = unitController;
            if (dropTarget != null)
            {
                dropTargetCharacterController.IsEnlarged = true;
            }
        }

        void SetPanelsEnabled(bool isEnabled)
        {
            foreach (var panel in panelsUnderControl)
            {
                panel.enabled = isEnabled;
            }
        }

        /// <summary>
        /// Averages the panel's four world corners, e.g. corners (0,0), (2,0), (2,1), (0,1) give
        /// (1, 0.5, 0).
        /// </summary>
        Vector3 GetPanelWorldCenter(UIPanel uiPanel)
        {
            var center = Vector3.zero;
            foreach (Vector3 corner in uiPanel.worldCorners)
            {
                center += corner;
            }
            return center / 4;
        }

        string GetTitleLabel(int units, int currentUnit)
        {
            return Text.Get("deck.organize.ui.title_select", currentUnit, units);
        }

        /// <summary>
        /// Disabled when the deck has any restriction or the war field is limited; otherwise the
        /// button is forced back to its normal state at once and enabled, with a null
        /// limitedWarField counting as not limited.
        /// </summary>
        void ControllAutoOrganizeButton(byte deckID)
        {
            var btn = uiAutoOrganizeButton.GetComponent<UIButton>();
            if (unitRestrictions.GetRestriction(deckID) != null || (limitedWarField.HasValue && limitedWarField.Value))
            {
                btn.isEnabled = false;
            }
            else
            {
                btn.SetState(UIButtonColor.State.Normal, true);
                btn.isEnabled = true;
            }
        }

        /// <summary>
        /// True when any restriction exists for this deck and unit pair; most character handlers
        /// then return early, so the unit cannot be dragged, tapped or long tapped.
        /// </summary>
        bool IsUnitRestrictedToOrganize(SpecialFeatureUserDeckBaseController baseController, SpecialFeatureUserDeckUnitController unitController)
        {
            var deckID = baseController.DeckModel.DeckID;
            var unitID = unitController.DeckUnitViewModel.DeckUnitModel.UnitID;
            var restriction = unitRestrictions.GetRestriction(deckID, unitID);

            return restriction != null;
        }
    }
}
