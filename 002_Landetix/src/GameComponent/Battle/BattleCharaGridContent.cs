/*
 * Drives one character's card in the battle grid. It adds a skill gauge, a skill-ready effect, a
 * clan mark and a slide animation for selection on top of the shared status display. Battle events
 * arrive through the base-class overrides: turn start and end, damage, squad attacks, skills and
 * auras. Each adds any gained amount to the gauge and then re-evaluates the ready effect.
 * Selecting slides the card along its side's direction and, for a skill, shows the gauge as spent;
 * unselecting resyncs the gauge from the character model. Touch handlers act only while input is
 * enabled, which combines a forced-off flag with the collider-backed CanReceiveInput switch.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Landetix.Model;
using Landetix.Model.Battle;
using Landetix.Model.Character.Trait;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.Battle
{
    /// <summary>
    /// The BoxCollider is the component that CanReceiveInput switches on and off together with its
    /// flag.
    /// </summary>
    [RequireComponent(typeof(UIWidget)), RequireComponent(typeof(BoxCollider))]
    public class BattleCharaGridContent : BattleCharaStatusBase
    {
        // ボタンの前後の位置。前に出すかどうか
        private const int baseContentFocusOffset = 110;

        // 選択時. 選ばれた時の上がる高さと秒数
        private const float selectSec = 0.1f;
        /// <summary>
        /// A side A card moves to +40 and any other side to -40, in both cases over selectSec (0.1
        /// s).
        /// </summary>
        private const float selectHeight = 40f;

        // その他
        private BoxCollider boxCollier = null;

        // もろもろの更新やエフェクトの演出とか不と気→trueに設定する
        private bool forceDisableInput = false;
        /// <summary>
        /// Written only through the CanReceiveInput setter, which also switches the collider, so
        /// the flag and the collider stay in step.
        /// </summary>
        private bool canReceiveInput = false;

        public Func<List<BattleCharaGridContent>> FuncGetButtonList;



        [SerializeField]
        private BattleStatusPartsSkillGauge skillGauge;
        [SerializeField]
        private GameObject SlideRoot;
        [SerializeField]
        private AnimatedAlpha mainAnimatedAlpha;
        [SerializeField]
        private BattleStatusParticleSkillReady skillReadyEffect;
        [SerializeField]
        private BattleUIParticlePlayer skillUseEffect;
        [SerializeField]
        private BattleUIParticlePlayer skillInputEffect;
        [SerializeField]
        private UIWidget clanMarkRoot;
        [SerializeField]
        private ClanMark clanMarkPrefab;

        /// <summary>
        /// Created in InitializeClanMark and null until Initialize has run, so IsShowedClanMark
        /// must not be read before then.
        /// </summary>
        private ClanMark clanMark;
        [SerializeField]
        private BattleUIWidgetDepthOffseter baseContentDepthOffseter;

        private bool isSelected = false;

        // 空きスロットを敵側を操作する時はマイナスねでうめていく
        public int dummyKey = 0;

        // 味方にした時に何番目のpos位置に居たか
        private int unselectPos = 0;

        /// <summary>
        /// When false, ApplyDead leaves SlideRoot where it is instead of tweening it back to the
        /// rest position. Subclasses can clear it.
        /// </summary>
        protected bool isEnableDeadSlide = true;

        // ゲッターセッター
        private BoxCollider BoxCollider {
            get {
                // Looks the collider up lazily and caches it. Unity's overloaded null check also
                // re-fetches the collider if the cached one was destroyed.
                if (boxCollier == null) {
                    boxCollier = GetComponent<BoxCollider>();
                }
                return boxCollier;
            }
        }

        protected bool IsEnableInput {
            get {
                // Input counts as enabled only when nothing has forced it off and the collider
                // switch is on. Tap, long-press and drag-over handlers check this first.
                return !forceDisableInput && CanReceiveInput;
            }
        }

        public bool ForceDisableInput {
            get {
                return forceDisableInput;
            }
            set {
                forceDisableInput = value;
            }
        }

        public bool CanReceiveInput {
            get {
                return canReceiveInput;
            }
            set {
                // With no collider the flag still changes; only the collider toggle is skipped.
                if (BoxCollider != null) {
                    BoxCollider.enabled = value;
                }
                canReceiveInput = value;
            }
        }

        public bool EnableSkillGaugeLabel {
            get {
                if (skillGauge == null) {
                    return false;
                } else {
                    return skillGauge.EnableCurrentGaugeLabel;
                }
            }
            set {
                if (skillGauge != null) {
                    skillGauge.EnableCurrentGaugeLabel = value;
                }
            }
        }

        public GameObject _SlideRoot {
            get {
                return SlideRoot;
            }
        }

        public AnimatedAlpha MainAnimatedAlpha {
            get {
                return mainAnimatedAlpha;
            }
        }

        public bool IsSelected {
            get {
                return isSelected;
            }
        }

        public bool IsDummy {
            get {
                // Any negative dummyKey marks a placeholder slot; the default of 0 does not.
                return dummyKey < 0;
            }
        }

        public int UnselectPos {
            get {
                return unselectPos;
            }
            set {
                // The expected range is 0..4, one value per formation position. An out-of-range
                // value is logged but still stored: for example, 5 logs an error and UnselectPos
                // becomes 5.
                if (0 > value || value >= 5)
                {
                    Debug.LogError(string.Format("unselectPos[{0}] must be [0] ~ [{1}]", value, 4));
                }
                unselectPos = value;
            }
        }

        // -------------------------------------
        // 初期化関係
        // -------------------------------------
        public override void Initialize(IBattleChara chara)
        {
            base.Initialize(chara);
            if (skillGauge != null)
            {
                // The gauge is seeded directly from the model here. After this it changes only
                // through animated AddCurrentGauge increments or SetCurrentGauge calls.
                skillGauge.Initialize(
                    chara.GetCurrentSkillGauge(), 
                    chara.GetMaxSkillGauge(), 
                    chara.HasActiveSkill()
                );
            }
            ClearAttributeMatch();
            InitializeClanMark(chara);
        }

        private void InitializeClanMark(IBattleChara chara)
        {
            // Instantiates the prefab as a new child of clanMarkRoot each time this runs.
            var addedChild = NGUITools.AddChild(clanMarkRoot.gameObject, clanMarkPrefab.gameObject);
            clanMark = addedChild.GetComponent<ClanMark>();
            var mostBackWidget = (UIWidget)null;
            var widgets = addedChild.GetComponentsInChildren<UIWidget>(true);
            // Every widget in the mark, inactive ones included, is stretched to the root's size
            // while the loop tracks the one with the lowest depth.
            foreach (var widget in widgets)
            {
                widget.width = clanMarkRoot.width;
                widget.height = clanMarkRoot.height;
                if (mostBackWidget == null)
                {
                    mostBackWidget = widget;
                }
                else if (mostBackWidget.depth > widget.depth)
                {
                    mostBackWidget = widget;
                }
            }
            
            if (mostBackWidget != null)
            {
                // Shifts all the widgets so that the backmost one lands exactly on the root's
                // depth and their relative order is kept. For example, a root depth of 30 with
                // mark depths 2 and 5 gives 30 and 33.
                var depthOffset = clanMarkRoot.depth - mostBackWidget.depth;
                foreach (var widget in widgets)
                {
                    widget.depth += depthOffset;
                }
            }

            clanMark.SetClanMarkByClanID(chara.Clan.ID);
            // The mark starts hidden; ShowClanMark and HideClanMark fade the root's alpha in and
            // out over 0.2 s.
            clanMarkRoot.alpha = 0;
        }
        
        // ------------------
        // ゲーム進行関係
        // ------------------
        public override void PreProcessOneTurn()
        {
            base.PreProcessOneTurn();
        }

        public override void PostProcessOneTurn()
        {
            base.PostProcessOneTurn();
            // ゲージ描画
            if (skillGauge != null)
            {
                // Animates by the difference between the model and the displayed value. For
                // example, a model value of 80 against a displayed 50 adds 30 over 0.3 s.
                skillGauge.AddCurrentGauge(IBattleChara.GetCurrentSkillGauge() - skillGauge.CurrentValue, 0.3f);
            }

            // At turn end the ready effect is recomputed from the model and the skill-use effect
            // fades out.
            UpdateSkillAvailableEffect();
            HideSkillInputedEffect();
        }

        public override bool TakeTurnStartTrait(TurnStartTraitRecovery recovery)
        {
            bool isValid = base.TakeTurnStartTrait(recovery);
            int addedGauge = recovery.AddedSkillGaugeAmount;
            // Only a positive gain counts. A recovery that adds gauge marks the result valid even
            // when the base reported nothing.
            if (addedGauge > 0 && skillGauge != null)
            {
                skillGauge.AddCurrentGauge(addedGauge, 0.3f);
                // Chooses the effect from the displayed gauge and HP, not from the model.
                ChangeSkillAvailableEffect();
                isValid = true;
            }
            return isValid;
        }

        public override bool RecoverAll()
        {
            bool ret = base.RecoverAll();
            UpdateSkillAvailableEffect();
            return ret;
        }

        public override void ClearAbnormalIcon(AbnormalStateID stateId)
        {
            // When Seal is lifted, the sealed overlay on the ready effect is refreshed before the
            // base removes the icon.
            if (stateId == AbnormalStateID.Seal)
            {
                UpdateSkillAvailableEffect();
            }
            base.ClearAbnormalIcon(stateId);
        }

        public override void UpdateAbnormalAndBufEffectAll()
        {
            UpdateSkillAvailableEffect();
            base.UpdateAbnormalAndBufEffectAll();
        }
        
        public void UpdateSkillAvailableEffect()
        {
            bool isAvailable = isSkillAvailable();
            OnUpdateSkillAvailableEffect(isAvailable);
        }

        private bool isSkillAvailable()
        {
            // From the model's view a skill is usable when the gauge is full, the character is
            // alive and it has an active skill. Seal does not block it; Seal only adds the sealed
            // overlay.
            if (IBattleChara.IsSkillGaugeMax() && IBattleChara.IsAlive() && IBattleChara.HasActiveSkill())
            {
                return true;
            }
            return false;
        }
        
        protected virtual void OnUpdateSkillAvailableEffect(bool isAvaiable)
        {
            if (skillReadyEffect != null)
            {
                if (isAvaiable) {
                    // The super-skill flag of the current skill parameter picks the stronger ready
                    // effect.
                    skillReadyEffect.Show(IBattleChara.GetActiveSkillIF().CurrentSkillParam.IsSuperSkill);
                    if (IBattleChara.IsValidAbnormalState(AbnormalStateID.Seal))
                    {
                        skillReadyEffect.ShowSlealed();
                    }
                    else
                    {
                        skillReadyEffect.HideSlealed();
                    }
                } else {
                    skillReadyEffect.Hide();
                    skillReadyEffect.HideSlealed();
                }
            }
        }

        private void ChangeSkillAvailableEffect()
        {
            // Unlike isSkillAvailable, this decides from what is on screen: the gauge widget's max
            // state, the displayed HP and the Seal icon. This keeps it in agreement with values
            // that are still animating.
            if (skillGauge != null && skillReadyEffect != null)
            {
                    // スキルが使用可能
                if (skillGauge.IsGaugeMax() && DispNowHp > 0 && IBattleChara.HasActiveSkill())
                {
                    bool isHighPower = false;
                    // The high-power variant shows at 20% displayed HP or less, when the
                    // super-skill parameter is valid and marked super. For example, a rate of 0.2
                    // qualifies and 0.21 does not.
                    if (DispHpRate <= 0.2f && IBattleChara.GetActiveSkillIF().SuperSkillParam.IsValid && IBattleChara.GetActiveSkillIF().SuperSkillParam.IsSuperSkill)
                    {
                        isHighPower = true;
                    }
                    skillReadyEffect.Show(isHighPower);
                    if (DoseExistAbnormalStateIcon(AbnormalStateID.Seal))
                    {
                        skillReadyEffect.ShowSlealed();
                    }
                    else
                    {
                        skillReadyEffect.HideSlealed();
                    }
                }
                else
                {
                    skillReadyEffect.Hide();
                    skillReadyEffect.HideSlealed();
                }
            }
        }


        // -----------
        // エフェクト
        // -----------
        public void ShowSkillInputedEffectDirect()
        {
            ShowSkillInputedEffect();
        }

        private void ShowSkillInputedEffect()
        {
            // Starts both the input effect and the use effect; HideSkillInputedEffect fades only
            // the use effect.
            skillInputEffect.Show(false);
            skillUseEffect.Show(false);
        }

        public override void HideSkillInputedEffectDirect()
        {
            HideSkillInputedEffect();
        }

        private void HideSkillInputedEffect()
        {
            // Fades the use effect out over 0.2 s.
            skillUseEffect.Hide(0.2f);
        }



        //   ----------------
        //   | パーツの動き |
        //   ----------------
        protected override void ApplyDead(Action finishCallback)
        {
            if (isEnableDeadSlide)
            {
                // Slides the card back to its rest position, so a card that was selected does not
                // stay raised once dead.
                TweenPosition.Begin(SlideRoot, BattleCharaGridContent.selectSec, Vector3.zero);
            }
            SetDeadColor();
            UpdateSkillAvailableEffect();
            HideSkillInputedEffect();
            base.ApplyDead(finishCallback);
        }

        public override void OnTakeDamage(BattleDamageInfo damageInfo)
        {
            // The gain combines skill-based recovery and trait gain. A total of zero or less
            // leaves the gauge alone.
            int addedGauge = damageInfo.SkillGaugeRecoverAmountBySkill + damageInfo.TraitAddedSkillGauge;
            if (addedGauge > 0 && skillGauge != null)
            {
                skillGauge.AddCurrentGauge(addedGauge, 0.3f);
            }

            base.OnTakeDamage(damageInfo);

            // Re-evaluated after the base handler has run, from the displayed gauge and HP.
            ChangeSkillAvailableEffect();
        }

        public override void OnSquadDestroyed()
        {
            base.OnSquadDestroyed();
        }

        public override void OnSquadInvokeNormalAttack(SquadActionInfo squadActionInfo, int times)
        {
            SetForcusOnce();
            // Trait gain is added only when times is 0, so a multi-hit attack adds it once rather
            // than once per hit.
            if(squadActionInfo.TraitAddedSkillGauge > 0 && times == 0)
            {
                if (skillGauge != null)
                {
                    skillGauge.AddCurrentGauge(squadActionInfo.TraitAddedSkillGauge, 0.3f);
                }
            }
            base.OnSquadInvokeNormalAttack(squadActionInfo, times);
        }

        public override void OnSquadInvokeSkill(SquadActionInfo squadActionInfo)
        {
            SetForcusOnce();
            if (squadActionInfo.TraitAddedSkillGauge > 0)
            {
                if (skillGauge != null)
                {
                    skillGauge.AddCurrentGauge(squadActionInfo.TraitAddedSkillGauge, 0.3f);
                }
            }

            base.OnSquadInvokeSkill(squadActionInfo);
        }

        public override void OnSquadFinishSkill(SquadActionInfo squadActionInfo)
        {
            HideSkillInputedEffect();
            base.OnSquadFinishSkill(squadActionInfo);
        }

        public override void OnSquadTakenSkillAura()
        {
            if (skillGauge != null)
            {
                // An aura adds the character's per-attack gauge amount, and the ready effect is
                // checked again after the base handler.
                skillGauge.AddCurrentGauge(IBattleChara.GetAddedSkillGaugeByAttack(), 0.3f);
            }
            base.OnSquadTakenSkillAura();
            ChangeSkillAvailableEffect();
        }

        public void ShowClanMark()
        {
            TweenAlpha.Begin(clanMarkRoot.gameObject, 0.20f, 1.0f);
        }

        public void HideClanMark()
        {
            TweenAlpha.Begin(clanMarkRoot.gameObject, 0.20f, 0.0f);
        }

        public bool IsShowedClanMark
        {
            get
            {
                // Reads the mark's active state, not the alpha that ShowClanMark and HideClanMark
                // animate.
                return clanMark.gameObject.activeSelf;
            }
        }

        public bool IsFocusOnSimpleCharaDetail
        {
            get
            {
                // Any nonzero offset counts as focused.
                return baseContentDepthOffseter.DepthOffset != 0;
            }
            set
            {
                if (value)
                {
                    baseContentDepthOffseter.DepthOffset = baseContentFocusOffset;
                }
                else
                {
                    baseContentDepthOffseter.DepthOffset = 0;
                }
            }
        }

        // -------------------
        // アニメーション系
        // -------------------

        public virtual void OnSelected(int pos, bool isSkill)
        {
            isSelected = true;
            ToSelectedTransformation(pos, isSkill);

            if (isSkill)
            {
                if (skillGauge != null)
                {
                    // A skill pick shows the gauge as spent at once; OnUnselected restores it from
                    // the model.
                    skillGauge.SetCurrentGauge(0, 0.3f);
                }

                if (skillReadyEffect != null)
                {
                    skillReadyEffect.Hide();
                }
                ShowSkillInputedEffect();

                BattleSoundUtil.PlaySE("BattleUISE", "SelectCharaSkill");
            }
            else
            {
                // A normal pick plays a sound chosen by the attribute match; any other match type
                // plays none.
                switch (CurrentMatchType)
                {
                    case PawnAttributeMatchType.Even:
                    BattleSoundUtil.PlaySE("BattleUISE", "SelectCharaNormal");
                    break;
                    case PawnAttributeMatchType.Strong:
                    BattleSoundUtil.PlaySE("BattleUISE", "SelectCharaGood");
                    break;
                    case PawnAttributeMatchType.Weak:
                    BattleSoundUtil.PlaySE("BattleUISE", "SelectCharaBad");
                    break;
                }
            }

            // cpu の自動モードじゃない時のみ選択ボイスを行う
            if (!BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.IsAutoMode)
            {
                BattleSoundUtil.PlaySelectCharaVoice(
                    IBattleChara,
                    0.0f);
            }
        }

        protected virtual void ToSelectedTransformation(int pos, bool isSkill)
        {
            // Side A gets +1 and every other side gets -1, so the 40-unit slide goes up or down
            // depending on the side.
            float upSide = GetBattleChara().GetSide() == Side.A ? 1.0f : -1.0f;
            TweenPosition.Begin(SlideRoot, BattleCharaGridContent.selectSec, new Vector3(0, BattleCharaGridContent.selectHeight * upSide, 0));
        }

        public virtual void OnUnselected()
        {
            isSelected = false;
            ToUnselectedTransformation();

            if (skillGauge != null)
            {
                // Restores the model's gauge value, undoing the zeroing done by a skill pick.
                skillGauge.SetCurrentGauge(IBattleChara.GetCurrentSkillGauge(), 0.3f);
            }

            UpdateSkillAvailableEffect();
            HideSkillInputedEffect();
        }

        public void SetUnselectedDirect()
        {
            // Clears only the flag, without the slide, gauge resync or effect updates that
            // OnUnselected performs.
            isSelected = false;
        }

        protected virtual void ToUnselectedTransformation()
        {
            TweenPosition.Begin(SlideRoot, BattleCharaGridContent.selectSec, Vector3.zero);
        }

        // -------------------
        // プレイヤー操作系
        // -------------------

        public virtual void OnPressBeginByHandler()
        {
            // Press begin and press end go to the HUD tap detection regardless of IsEnableInput.
            BattleSceneSingletonBase<BattleHUD>.Instance.ScreenTapDetection.OnPress(true);
        }

        public virtual void OnPressEndByHandler()
        {
            BattleSceneSingletonBase<BattleHUD>.Instance.ScreenTapDetection.OnPress(false);
        }

        public virtual void OnTapByHandler()
        {
            if (!IsEnableInput)
            {
                return;
            }

            // A tap only retargets the detail window to this character while that window is
            // already open; a long press opens it.
            if (BattleSceneSingletonBase<BattleHUD>.Instance.IsSimpleCharaDetailWindowOpen)
            {
                BattleSceneSingletonBase<BattleHUD>.Instance.OpenSimpleCharaDetailWindow(IBattleChara);
            }
        }

        public virtual void OnLongPressByHandler()
        {
            if (!IsEnableInput)
            {
                return;
            }

            BattleSceneSingletonBase<BattleHUD>.Instance.OpenSimpleCharaDetailWindow(IBattleChara);
        }

        public virtual void OnSwipeByHandler(UITouchEventHandler.EventParameter param)
        {
        }

        public virtual void OnDragOverByHandler(UITouchEventHandler.EventParameter param)
        {
            if (!IsEnableInput)
            {
                return;
            }

            // While the detail window is open, dragging across the cards retargets it to each card
            // that is crossed.
            if (BattleSceneSingletonBase<BattleHUD>.Instance.IsSimpleCharaDetailWindowOpen)
            {
                BattleSceneSingletonBase<BattleHUD>.Instance.OpenSimpleCharaDetailWindow(IBattleChara);
            }
        }

        public virtual void OnDragOutByHandler(UITouchEventHandler.EventParameter param)
        {
        }
    }
}
