/*
 * Arranges the character buttons inside an NGUI grid and routes selection input for them. Each
 * turn start applies the fight formation, and each turn end rebuilds the grid order from the
 * arranged characters, filling slots without a button with dummy buttons. The input mode switches
 * between skill-only and normal input by setting every button's EnableOnlySkillInput; skill-only
 * mode also keeps a callback that runs when a skill is input. A dead character can be swapped for
 * a helper. A new button is spawned at the old button's target position and raised above it in
 * depth, and the old button is deleted once the join animation ends.
 */
using UnityEngine;
using System.Collections.Generic;
using Landetix.Model;
using Landetix.Model.Battle;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.Battle
{
    [RequireComponent(typeof(UIWidget))] 
    public class BattleCharaSelector : BattleCharaGrid
    {
        [SerializeField]
        private UIWidget uiWidgetCache = null;

        /// <summary>
        /// A lazy cache of the required UIWidget; the serialized field can prefill it.
        /// </summary>
        private UIWidget UIWidget
        {
            get
            {
                if (uiWidgetCache == null)
                {
                    uiWidgetCache = GetComponent<UIWidget>();
                }
                return uiWidgetCache;
            }
        }

        /// <summary>
        /// SetOnlySkillInput and SetOnlyNormalInput are the only writers of this field.
        /// </summary>
        private InputMode currentInputMode;

        public bool HasSelectedCharaInThisTouch { get; set; }

        protected override InputMode CurrentInputMode
        {
            get
            {
                return currentInputMode;
            }
        }

        // -------------------
        // 初期化
        // -------------------
        protected override void OnInitialize()
        {
            // With sorting off, the child order set in SetFormationToDeloy decides the layout. A
            // maxPerLine of 0 keeps everything on one line, and inactive children still take
            // slots.
            UIGrid.sorting = UIGrid.Sorting.None;
            UIGrid.animateSmoothly = true;
            UIGrid.maxPerLine = 0;
            UIGrid.enabled = true;
            UIGrid.hideInactive = false;
        }

        /// <summary>
        /// Helper widgets get +20 depth while the old button's widgets get -20, so during the swap
        /// the helper draws 40 above the old button.
        /// </summary>
        private const int ReplacingHelperDepthOffset = 20;

        private BattleCharaSelectorButton CreateCharaButtonForReplacingHelper(IBattleChara chara, Vector3 position)
        {
            var parentObj = UIGrid.transform.parent.gameObject;
            // The helper is parented to the grid's parent rather than the grid until its join
            // animation finishes.
            var createdChild = NGUITools.AddChild(parentObj, charaButtonPrefab) as GameObject;
            createdChild.transform.position = position;
            var charaButton = createdChild.GetComponent<BattleCharaSelectorButton>();
            // The helper starts at 0.01 alpha before it is activated.
            charaButton.MainAnimatedAlpha.alpha = 0.01f;
            createdChild.SetActive(true);
            AddReplaceWidgetDepthOffset(charaButton, ReplacingHelperDepthOffset);
            SetupCharaButton(charaButton, chara);
            return charaButton;
        }

        private void AddReplaceWidgetDepthOffset(BattleCharaSelectorButton charaButton, int depthOffset)
        {
            var widgets = charaButton.GetComponentsInChildren<UIWidget>(true);
            foreach (var widget in widgets)
            {
                // Widgets that carry a touch handler keep their depth, so only the visual widgets
                // are shifted.
                if (widget.GetComponent<UITouchEventHandler>() != null)
                {
                    continue;
                }
                widget.depth += depthOffset;
            }
        }

        protected override void OnSetupCharaButton(BattleCharaGridContent content, IBattleChara chara)
        {
            base.OnSetupCharaButton(content, chara);

            if (content is BattleCharaSelectorButton)
            {
                var charaButton = content as BattleCharaSelectorButton;
                // Each button reports selection back to OnCharaSelect; each setup call adds one
                // subscription.
                charaButton.OnSelect += OnCharaSelect;
                charaButton.SetCharaSelector(this);
            }
            else
            {
                Debug.LogError("charaButton is not BattleCharaSelectorButton");
            }
        }

        // -------------------
        // つくったキャラボタンを位置づけし何もしないボタンをそこに投入する
        // -------------------
        public override void PreProcessOneTurn()
        {
            base.PreProcessOneTurn();
            SetFightFormation();
        }

        public override void PostProcessOneTurn()
        {
            base.PostProcessOneTurn();
            SetFormationToDeloy();
        }

        private void SetFormationToDeloy()
        {
            var arrangeCharas = GetArrangeCharas();
            var dummyButtons = GetDummyButtons();
            var widgets = UIGrid.GetChildList();
            // Detaches every grid child first so the loop below can re-add the children in
            // arranged order. Buttons that are not re-added stay detached.
            foreach (var w in widgets)
            {
                w.parent = null;
            }

            for (int i = 0; i < arrangeCharas.Count; ++i)
            {
                var chara = arrangeCharas[i];
                var statusBase = GetCharaStatusBaseFromPosChara(chara) as BattleCharaGridContent;
                // A slot with no matching button takes the first unused dummy. For example, 3
                // arranged characters with only 2 real buttons use up one dummy.
                if (statusBase == null)
                {
                    if (dummyButtons.Count > 0)
                    {
                        statusBase = dummyButtons[0];
                        dummyButtons.Remove(statusBase);
                    }
                    else
                    {
                        Debug.LogError(string.Format("dummy content count is note enough of Chara [{0}]", chara != null ? chara.GetName() : "null"));
                    }
                }

                if (statusBase == null)
                {
                    Debug.LogError("content is null");
                    continue;
                }

                // The loop index becomes the button's rest position, which the UnselectPos setter
                // expects to be in 0..4.
                statusBase.UnselectPos = i;
                statusBase.transform.parent = UIGrid.transform;
                UIGrid.AddChild(statusBase.transform, i);
            }

            UIGrid.Reposition();
        }

        public void ShowSkillGuideOnce()
        {
            var charaButtons = GetAllStatusBase();
            foreach (var btn in charaButtons)
            {
                var charaButton = btn as BattleCharaSelectorButton;
                if (charaButton == null)
                {
                    // Every status base here must be a selector button; any other type throws.
                    throw new System.Exception("charaButton is null");
                }
                charaButton.ShowSkillGuideOnce();
            }
        }

        // -------------------
        // 入力前処理
        // -------------------
        public void SetOnlySkillInput(System.Action inputtedCallback)
        {
            // Repeat calls are ignored, so the first callback stays in place until
            // SetOnlyNormalInput clears it.
            if (currentInputMode == InputMode.OnlySkillInput) {
                return;
            }

            currentInputMode = InputMode.OnlySkillInput;
            skillInputedCalled = inputtedCallback;
            SetEnableOnlySkillInput(true);
        }

        public void SetOnlyNormalInput()
        {
            if (currentInputMode == InputMode.OnlyNormalInput) {
                return;
            }

            currentInputMode = InputMode.OnlyNormalInput;
            skillInputedCalled = null;
            SetEnableOnlySkillInput(false);
        }

        private void SetEnableOnlySkillInput(bool enable)
        {
            var charaButtons = GetAllStatusBase();
            foreach(var btn in charaButtons)
            {
                var charaButton = btn as BattleCharaSelectorButton;
                if (charaButton == null)
                {
                    throw new System.Exception("charaButton is null");
                }
                charaButton.EnableOnlySkillInput = enable;
            }
        }

        private System.Action skillInputedCalled;
        protected override void OnSkillInputted()
        {
            base.OnSkillInputted();
            // Runs after the base has handled a skill input, and only while skill-only mode holds
            // a callback.
            if (skillInputedCalled != null) {
                skillInputedCalled();
            }
        }

        // -------------------
        // ゲームシステム関係
        // --------------------
        protected override void OnSetSelectable(BattleCharaGridContent content, bool isSelectable)
        {
            base.OnSetSelectable(content, isSelectable);

            if (content is BattleCharaSelectorButton)
            {
                var contentSelector = content as BattleCharaSelectorButton;
                // Dead characters keep their current blink state.
                if (contentSelector.GetBattleChara().IsAlive())
                {
                    if (isSelectable)
                    {
                        contentSelector.SetSelectableBlink();
                    }
                    else
                    {
                        contentSelector.UnsetSelectableBlink();
                    }
                }
            }
            else
            {
                Debug.LogError("charaButton is not BattleCharaSelectorButton");
            }
        }

        // ------------------
        // パーツ系
        // ------------------
        private BattleCharaSelectorButton GetReplaceButton(IBattleChara replaceChara)
        {
            // Prefers the removed character's own button and falls back to the first dummy.
            // Returns null only when neither exists.
            if (replaceChara != null)
            {
                var selectorButton = GetCharaButton(replaceChara.GetId()) as BattleCharaSelectorButton;
                if (selectorButton != null)
                {
                    return selectorButton;
                }
            }

            var dummyButtons = GetDummyButtons();
            if (dummyButtons.Count == 0)
            {
                return null;
            }

            return dummyButtons[0] as BattleCharaSelectorButton;
        }

        public BattleCharaSelectorButton ReplaceDeadCharaWithHelperChara(IBattleChara removedChara, IBattleChara addedChara, System.Action onFinishAnimation)
        {
            // With no removed character the grid is rebuilt first, so a dummy button is in place
            // to be replaced.
            if (removedChara == null)
            {
                SetFormationToDeloy();
            }

            var oldButton = GetReplaceButton(removedChara);
            if (oldButton == null)
            {
                throw new System.Exception("replcaceButton is null");
            }

            var pos = oldButton.transform.position;
            var spring = oldButton.GetComponent<SpringPosition>();
            if (spring != null)
            {
                // If a SpringPosition is present, its target is converted to world space, so the
                // helper appears where the old button is heading rather than where it is now.
                pos = oldButton.transform.TransformPoint(spring.target - oldButton.transform.localPosition);
            }
            var addChildButton = CreateCharaButtonForReplacingHelper(addedChara, pos);
            addChildButton.InitializeFrame(addedChara, true);
            // The helper inherits the old button's slot position.
            addChildButton.UnselectPos = oldButton.UnselectPos;

            // The old button is pushed 20 below its previous depth while the helper sits 20 above
            // its own.
            AddReplaceWidgetDepthOffset(oldButton, -ReplacingHelperDepthOffset);
            addChildButton.StartHelperJoinAnimation(() =>
            {
                // Which removal runs depends on whether a dummy or a real character was replaced.
                // The helper then moves into the grid before the caller's callback runs.
                if (oldButton.IsDummy)
                {
                    DeleteDummyCharaButton(oldButton);
                }
                else
                {
                    DeleteCharaButton(oldButton.GetBattleChara());
                }
                addChildButton.transform.parent = UIGrid.transform;
                onFinishAnimation();
            });

            // HPステータス更新
            UpdateHpStatus((int)addedChara.GetHpMaxAdditional(), addedChara);

            return addChildButton;
        }

        // ------------------------
        // NGUIの機能
        // ------------------------
        private int OnGridCustomSort(Transform a, Transform b)
        {
            return a.GetComponent<BattleCharaSelectorButton>().GetBattleChara().SlotID - b.GetComponent<BattleCharaSelectorButton>().GetBattleChara().SlotID;
        }
    }
}
